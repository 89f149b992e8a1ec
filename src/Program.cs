/*
 * Entry point: logs OS, product and argument details, then creates the model and main form,
 * deferring model initialization to the form's Load event. The message loop runs inside the
 * model's using block, so the model is disposed only after the form closes.
 */
namespace Minolio.SoundProcessor {
    using System;
    using System.Windows.Forms;
    using log4net;
    using Common;
    using Model;
    using View;

    static class Program {
        private static readonly ILog log = LogManager.GetLogger("EntryPoint");


        [STAThread]
        static void Main(String[] args) {
            // Log lines inside this block carry the method info pushed onto the nested diagnostic
            // context; disposing the scope pops it.
            using (log4net.NDC.Push(Utils.GetMethodInfo())) {
                log.Debug("Begin");
                log.Info(String.Format("OS = {0}", System.Environment.OSVersion));
                log.Info(String.Format("Program = {0} {1}", System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ProductVersion));
                log.Info(String.Format("ARGS = {0}", Utils.GetParametersInfo(args)));

                using (
                       var model = new Model.Model()
                ) {
                    // создаём представление
                    View.View view = new View.View();
                    // Init receives the already-loaded view and the same command-line arguments.
                    view.Load += (sender, e) => {
                        // теперь форма загрузилась, можно всё проинициализировать
                        model.Init(view, args);
                    };

                    // Blocks until the main form closes.
                    System.Windows.Forms.Application.Run(view);
                }

                log.Debug("End");
            }
        }

    }
}
