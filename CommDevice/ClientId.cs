/*
 * Wraps an integer socket handle as an identifier whose ID and string form are that number.
 */
namespace CommDevice
{
	public class ClientId
	{
		public ClientId(int socketHandle)
		{
			_id = socketHandle;
		}

		private int _id;
		
		public int ID
		{
			get 
			{
				return _id;
			}
		}

		public override string ToString()
		{
			return this._id.ToString();
		}
	}
}
