using System.Windows.Forms;

namespace Norletia
{
    /// <summary>
    /// Steps numbered zero to four; SaveReceipt takes one as status.
    /// </summary>
    enum PrinterStatus
    {
        Step0 = 0,
        Step1 = 1,
        Step2 = 2,
        Step3 = 3,
        Step4 = 4
    }
}
