using Cynero;
using Norletia;

namespace Cynero
{
    /// <summary>
    /// OpenDevice creates one driver per model name and hands it back only when Open returns true.
    /// </summary>
    abstract class DeviceDriverBase : Iris.DeviceConnector
    {

        /// <summary>
        /// Verdadero si se esta usando puerto COM. Falso si usa USB. Si es verdadero, la propiedad puerto posee el numero de puerto.
        /// </summary>
        internal bool Connected;

        /// <summary>
        /// The port may be empty for models that are not serial.
        /// </summary>
        internal abstract bool Open(string puerto);

        internal abstract bool IsReady();

        internal abstract string GetModelName();

        internal abstract string GetStatus();

        internal abstract string GetVersion();



        internal bool Enabled = true;

        internal enum ReceiptPhase
        {
            Start,
            Header,
            Item,
            Payment,
            Total,
            Tax,
            Footer,
            Cut,
            Finish
        }

    }
}
