// Stand-in for the host library of namespace MercatorUi.Forms.Sig: not the project's code (see README).
namespace MercatorUi.Forms.Sig
{
    public class SigForm
    {
    }
}
