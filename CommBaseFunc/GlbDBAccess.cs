/*
 * Holds one shared GWDataAccess instance, which stays null until Init runs.
 */
namespace CommBaseFunc
{
    public class GlbDBAccess
    {
        public static GWDataAccess m_acs = null;

        public static void Init()
        {
            m_acs = new GWDataAccess();
        }
       
    }


}
