// Stand-in for the iBoxDB embedded database: a small working store.
namespace iBoxDB.LocalServer
{
    public class DB
    {
    }
}
