/*
 * Holds a file path and a non-fiscal flag for one print request.
 */
namespace Iris
{
    internal class PrintRequest
    {
        internal bool noFiscal;
        internal string path = "";

        internal PrintRequest(string _path, bool _noFiscal)
        {
            path = _path;
            noFiscal = _noFiscal;
        }
    }
}
