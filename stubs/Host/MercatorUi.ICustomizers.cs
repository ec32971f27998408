// Stand-in for the host library of namespace MercatorUi.ICustomizers: not the project's code (see README).
namespace MercatorUi.ICustomizers
{
    public interface IStringUpdater
    {
        string StringUpdate(string s);
    }
}
