using System.ServiceProcess;
using FenviNia;

namespace Iris
{
  static class ServiceProgram
  {
    static void Main()
    {
      AppHelper.IsServiceMode = AppHelper.SilentMode = true;
      ServiceBase.Run(new InvoicePrintService());
    }
  }
}
