// Stand-in for the host library of namespace MercatorController: not the project's code (see README).
namespace MercatorController
{
    public enum MercatorAppl { Aucune, Gescom }
}
