/*
 * Declares three plain data holders whose properties store and return values exactly as assigned,
 * with no checks, conversion or shared state, so the order of sets and gets never changes what is
 * read back.
 */
namespace GWRtuTest
{
	#region 参数类集合		
		/// <summary>
		/// 用于记录参数设置类型
		/// </summary>
		public class SetParaData
		{
			private int _Fn;

			/// <summary>
			/// Accepts any int, including zero and negatives, and an instance that was never
			/// assigned reads 0.
			/// </summary>
			public int Fn
			{
				get { return _Fn; }
				set { _Fn = value; }
			}
			private string _CmdType;

			/// <summary>
			/// Unassigned string properties in these classes read null until something sets them.
			/// </summary>
			public string CmdType
			{
				get { return _CmdType; }
				set { _CmdType = value; }
			}
			private int _Pn;

			public int Pn
			{
				get { return _Pn; }
				set { _Pn = value; }
			}
			private string _FnName;

			public string FnName
			{
				get { return _FnName; }
				set { _FnName = value; }
			}
			private string _PlanID;

			public string PlanID
			{
				get { return _PlanID; }
				set { _PlanID = value; }
			}
		}
		
		/// <summary>
		/// 用于显示Group
		/// </summary>
		public class GroupPara
		{
			private int _PointNum;

			public int PointNum
			{
				get { return _PointNum; }
				set { _PointNum = value; }
			}
			private string _PointInfo;

			public string PointInfo
			{
				get { return _PointInfo; }
				set { _PointInfo = value; }
			}
			private int _SeqNo;

			/// <summary>
			/// There is no range or uniqueness check here, so duplicate or negative sequence values
			/// are stored as given.
			/// </summary>
			public int SeqNo
			{
				get { return _SeqNo; }
				set { _SeqNo = value; }
			}		
		}

		/// <summary>
		/// 用于显示默认参数
		/// </summary>
		public class DefaultParaData
		{
			private string _Addr;

			public string Addr
			{
				get { return _Addr; }
				set { _Addr = value; }
			}
			private string _DataValue;

			/// <summary>
			/// The value stays a string, and nothing in this class parses or validates its
			/// contents.
			/// </summary>
			public string DataValue
			{
				get { return _DataValue; }
				set { _DataValue = value; }
			}
			private string _ID;

			public string ID
			{
				get { return _ID; }
				set { _ID = value; }
			}
		}
		#endregion
}
