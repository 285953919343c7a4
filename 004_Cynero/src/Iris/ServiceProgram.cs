using System.ServiceProcess;
using FenviNia;

namespace Iris
{
  static class ServiceProgram
  {
    // With the arguments "RUC <number>" it answers a RUC look-up in Txt\RUCResult instead, and ends.
    static void Main(string[] args)
    {
      AppHelper.IsServiceMode = AppHelper.SilentMode = true;
      if (args.Length == 2 && args[0] == "RUC")
      {
        new InvoicePrintService().WriteRucResult(args[1]);
        // Ends here, without waiting on the threads the look-up's web calls leave behind.
        System.Environment.Exit(0);
      }
      ServiceBase.Run(new InvoicePrintService());
    }
  }
}
