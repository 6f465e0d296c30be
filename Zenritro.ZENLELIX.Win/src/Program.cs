/*
 * Starts the program and picks its mode from the first command line argument. With no arguments a
 * splash form runs. /run changes file access settings, reads the launch code and its browser
 * switches, starts the environment checks, and runs a CommandContext. /config runs a splash form,
 * restores the settings and then runs the settings form. Exception handlers, the culture from
 * appSettings and a cleanup of resource files and test sets are set up before any mode is chosen.
 * The static environmentValidator and the ResourceDispose list are shared with ReleaseResources,
 * which disposes them when the program ends.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Win.Code;
using System.Globalization;
using Zenritro.ZENLELIX.Win.Forms;

namespace Zenritro.ZENLELIX.Win
{
    static class Program
    {
        #region Members

        /// <summary>
        /// Fixed switches of the program. StopCheckCorporateNetwork and StopCheckNginxActiveProcess
        /// take their values from ActiveEnviromentValidator, which is true here.
        /// </summary>
        internal class Const
        {
            internal static readonly String AppSettings = AppContext.EMPTY;
            internal static readonly bool ActiveEnviromentValidator = true;
            internal static readonly bool iExplorer11Features = false;
            internal static readonly bool StopCheckCorporateNetwork = ActiveEnviromentValidator;
            internal static readonly bool StopCheckNginxActiveProcess = ActiveEnviromentValidator;
            internal static readonly bool ENABLE_LOGOWAIE = true;
            internal static readonly bool ZENRITRO_BASIC_DATA_WEB_SERVICE_ZENRITRO_SERVISES_AUTHENTIFICATION_LOGIN_AUTOLOGIN = true;
        }

        public  static string Language
        {
            // When appSettings has no language key, the Portuguese constant is used. The value
            // must be a culture name that CultureInfo.GetCultureInfo accepts, because Main builds
            // the thread cultures from it.
            get { return ConfigurationManager.AppSettings.Get(AppContext.ID_SP.LANGUAGE) ?? Zenritro.ZENLELIX.Business.Constants.CommonConst.LANGUAGE_PORTUGUESE; }
        }

        private static bool IsClosing = false;

        /// <summary>
        /// Set only on the /run path, in ProcessCommandLine. In the other modes it stays null,
        /// which is why ReleaseResources checks it.
        /// </summary>
        public static EnvironmentValidator environmentValidator = null;

        internal static readonly GadgetProcessControl gadgetProcessControl = new GadgetProcessControl();

        /// <summary>
        /// Each object in this list is disposed by ReleaseResources.
        /// </summary>
        public static List<IDisposable> ResourceDispose = new List<IDisposable>();      
        #endregion Members

        #region Exposed

        [STAThread]
        static void Main(params string[] args)
        {
            // Exceptions on the UI thread go to an error dialog instead of ending the program. The
            // CatchException mode has to be set before any form or control is created.
            Application.ThreadException += Application_ThreadException;
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // This handler cannot keep the process alive. It only releases resources when the
            // runtime is about to end the process.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Both the UI culture and the formatting culture follow the configured language.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(Language);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Runs before any form opens: the persisted resource files are deleted, then the test
            // set cleanups run.
            PersistResources();
            TestSetCleanup.DegeneratedCampaign();
            TestSetCleanup.Run();

            Form mainForm = null;
            bool openInternetExplorer = false;

            // Only the first argument chooses the mode. Later arguments matter only to
            // ProcessCommandLine.
            if (args == null || args.Length == 0) 
            {
                mainForm = new SplashForm(true);
            }
            else if (args.Length > 0 && args[0].AreEqual(COMMAND_LINE_SWITCH.EXTERNAL_RUN, true))
            {
                // Altera configurações para permitir o uso do ZENLELIX pelo acesso externo.
                ChangeSettingsForAllowExternalAccess(true);
 
                // mainForm stays null here, so the message loop later runs on a CommandContext
                // built with the Internet Explorer flag.
                ProcessCommandLine(args, out openInternetExplorer);
            }
            else if (args.Length >= 1 && args[0].AreEqual(COMMAND_LINE_SWITCH.CONFIGURATION, true))
            {
                // The splash form has its own message loop, which must end before the settings are
                // restored and the settings form runs as a second loop further down.
                mainForm = new SplashForm(false);
                Application.Run(mainForm);

                // Restaura configurações para permitir o acesso local através do ZENLELIX.
                ChangeSettingsForAllowExternalAccess(false);

                mainForm = new AppSettingsForm();

            }
            else
            {
                // For any other first argument, the program returns before a message loop starts.
                AppMessageBox.Show("Comando de execução inválido!\nPor favor, entre em contato com o fabricante.","Command line switch error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return;
            }
            // The exit handler is added only once a mode has been chosen.
            Application.ApplicationExit += Application_ApplicationExit;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            if (mainForm != null)
            {
                Application.Run(mainForm);
            }
            else
            {
                Application.Run(new CommandContext(openInternetExplorer));
            }

            // Runs after the last message loop ends.
            ReleaseResources();
        }

        #endregion Exposed

        #region Events

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Logs the message and stack trace and shows them in a modal ErrorForm. After the
            // dialog closes, the program goes on.
            LogManager.Error("Erro Inesperado:"+ e.Exception.Message +"." +"\r\n"+e.Exception.StackTrace );
            using (ErrorForm frm = new ErrorForm(e.Exception.Message, e.Exception.StackTrace))
            {
                frm.ShowDialog();
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.IsTerminating)
            {
                ReleaseResources();
            }
        }

        static void Application_ApplicationExit(object sender, EventArgs e)
        {
            ReleaseResources();
        }

        #endregion Events

        #region Private

        /// <summary>
        /// Persiste os arquivos de recurso da aplicação.
        /// </summary>
        private static void PersistResources()
        {
            // ResourcePersister.DeleteFiles is the only step here.
            ResourcePersister.DeleteFiles();
        }

        /// <summary>
        /// Modifica as configurações do registro para permitir o acesso externo na execução da aplicação.
        /// </summary>
        /// <param name="enableExternalAccess"></param>
        private static void ChangeSettingsForAllowExternalAccess(bool enableExternalAccess)
        {
            //-- Resource files might be read-only
            IList<FileSystemHelper.FileException> files = FileSystemHelper.ResetAccessRights(AppContext.Current.ApplicationPath, true);
            // ResetAccessRights returns the files it could not reset. Each one is logged, and one
            // message box follows. On /run it asks the user to check the read/write permissions;
            // on /config it says the administrator may have set the files read-only.
            if (files.Count > 0)
            {
                foreach (var fileError in files)
                {
                    LogManager.ErrorFormat(fileError.Exception, "Erro no acesso a pasta fonte da aplicação: {0} !", fileError.FileName);
                }
                if (enableExternalAccess)
                {
                    AppMessageBox.Show(String.Format("Alguns arquivos necessários para o funcionamento da aplicação seguem em somente leitura.{0}Verifique se a permissão de leitura/escrita estão como 'Permitidas'." , Environment.NewLine), "Erro de acesso aos arquivos fontes!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    AppMessageBox.Show(String.Format("Alguns arquivos necessários para o funcionamento da aplicação seguem em somente leitura.{0}É possível que o administrador tenha ativado esta opção.", Environment.NewLine), "Erro de acesso aos arquivos fontes!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Verifica se foi informado algum comando via linha de comando.
        /// </summary>
        private static void ProcessCommandLine(string[] args, out bool openInternetExplorer)
        {
            bool iExploreOn = false;
            openInternetExplorer = false;
            // The launch code is only looked for when something follows the /run switch.
            if (args.Length > 1)
            {

                // Only the first argument that starts with /launch= is used.
                string[] launch = Array.FindAll(args, (s => s.StartsWith(COMMAND_LINE_SWITCH.LAUNCH)));

                if (launch.Length > 0)
                {
                    int launchDay = 0;

                    string[] datevalue = launch[0].Split(new char[] { '=' });

                    // The argument must split into exactly two parts on '='. If the part after '='
                    // does not parse, launchDay stays 0 and can never match the code.
                    if (datevalue.Length == 2)
                    {
                        int.TryParse(datevalue[1], out launchDay);
                    }

                    // The code is the current day, month and year added together. For example, on
                    // day 10 of month 4 it is the year plus 14. /ie and /iexplore count only when
                    // the code matches.
                    if (launchDay.Equals(DateTime.Now.Day + DateTime.Now.Month + DateTime.Now.Year))
                    {
                        // Requisito Internet Explorer, abre a página do ZENLELIX sobre o pDVWeb no Internet Explorer
                        openInternetExplorer = Array.Exists(args, (s => s.Equals(COMMAND_LINE_SWITCH.INTERNET_EXPLORER, StringComparison.InvariantCultureIgnoreCase)));
                        iExploreOn = Array.Exists(args, (s => s.Equals(COMMAND_LINE_SWITCH.IEXPLORE_ON, StringComparison.InvariantCultureIgnoreCase)));
                    }

                }
            }
            // Runs whether or not the launch code matched. With Internet Explorer 10 or later
            // installed, the embedded browser of this program is set to the version 10 standards
            // mode. A failure is logged and returns false, and that result is not checked here.
            if (BrowserHelper.InstalledMajorVersion >= 10)
            {
                BrowserHelper.SetBrowserEmulationVersion(BrowserEmulationVersion.Version10Standards);
            }


            // Executar verificação do ambiente
            environmentValidator = new EnvironmentValidator(iExploreOn);
            // The validator gets the /iexplore flag. It is kept in the static field so that
            // ReleaseResources can dispose it.
            environmentValidator.Start();

            //Verifica se existe algum processo ngnix rodando.
            TaskBar.InitCheckProcessNginx();

            //Valida se o mouse esta sendo utilizado de alguma forma arbitraria.
            InterceptHook.InitMouseHook();
        }

        /// <summary>
        /// Disposes the ResourceDispose entries first, then stops the nginx watcher, the
        /// environment validator and the mouse hook, in that order.
        /// </summary>
        private static void ReleaseResources()
        {
            //Libera recursos que estão na lista.
            foreach (IDisposable disposable in ResourceDispose)
            {
                disposable.Dispose();
            }

            //Libera Event handler de monitoramento de tarefas nginx
            TaskBar.DisposeProccessNginx();

            //Libera recursos que o handler depende antes.
            if(environmentValidator!=null) environmentValidator.Dispose();

            //Libera Event handler de monitoramento de mouse
            InterceptHook.DisposeMouseHook();
        }

        /// <summary>
        /// Metodo para prevenir erro "Only one usage of each socket address (protocol/network address/port) is normally permitted" em relação a porta 8080.
        /// </summary>
        /// <param name="rValue"></param>
        private static void DestoyUsePortByRegeditAllowIP(string rValue)
        {
            RegistryKey rk = null;
            try
            {
                rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\ExcludedPortRange", true);
                if (rk == null)
                {
                    MessageBox.Show("Informações de acesso controladas pelo Registro do Windows não foram alteradas pelo ZENLELIX.(Ex.: Range de porta excluidas.).");
                    return;
                }
                string versionValue = Convert.ToString(rk.GetValue(rValue));
                if (versionValue == "00000000")
                {
                    MessageBox.Show("Informações de acesso controladas pelo Registro do Windows não foram alteradas pelo ZENLELIX.");
                    rk.Close();
                    return;
                }
                else if (string.IsNullOrEmpty(versionValue))
                {
                    rk.SetValue(rValue, (object)10001, RegistryValueKind.DWord);
                }
                versionValue = Convert.ToString(rk.GetValue(rValue));
                if (versionValue == "00000000")
                {
                    MessageBox.Show("Informações de acesso controladas pelo Registro do Windows foram alteradas pelo ZENLELIX.");
                }
                else
                {
                    MessageBox.Show("Chave nova ZENLELIX criada. Informação de acesso controladas pelo Registro do Windows foram alteradas pelo ZENLELIX.: " + versionValue);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao alterar acesso controlado pelo Registro do Windows.");
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (rk != null) rk.Close();
            }
        }

        #endregion Private
    }
}
