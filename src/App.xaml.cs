/*
 * Drives startup and shutdown around an RPC client library. OnStartup first checks the signature
 * and signer of RpcClient.dll, asks any other running copy of the UI to close, and then retries
 * RPC initialization, showing a no-service dialog between failed rounds. Once the client is
 * connected and no conflict is reported, it registers events and starts ReStartService. That
 * background loop polls the service status for the life of the process, closing the RPC client
 * when the service is gone and reopening it when the service comes back. Application_Startup reads
 * the language and consent state from the current user's registry key and picks the first window,
 * and OnExit unregisters the events.
 */
using MouseCrossingUI.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MouseCrossingUI.Utils;
using MouseCrossingUI.Views;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using LogMgr = MouseCrossingUI.Utils.LogMgr;
using MessageBoxButton = MouseCrossingUI.Dialogs.MessageBoxButton;

namespace MouseCrossingUI
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Set only by the list constructor. The parsed integer is cast straight to the enum, so
        /// the cast itself accepts any number.
        /// </summary>
        private RunType runtype;//运行类型
        private StateType stateType;//状态类型

        /// <summary>
        /// With no arguments, the run type is MainView and stateType keeps its default value.
        /// Otherwise the first two entries are parsed as integers: for example, ["1","0"] gives run
        /// type 1 and state 0. Convert.ToInt32 throws on text that is not a number.
        /// </summary>
        public App(List<string> str)
        {
            if (str.Count==0)
            {
                runtype= RunType.MainView;
            }
            else
            {
                runtype = (RunType)Convert.ToInt32(str[0]);
                stateType = (StateType)Convert.ToInt32(str[1]);
            }
        }

        public App()
        {
        }

        /// <summary>
        /// The signature check comes before any call into LoadDll. If it fails, a dialog is shown
        /// and startup returns without calling base.OnStartup.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if(!CheckDllSignature())
            {
                ShowInitErrorDialog(Dialogs.MessageBoxContextType.DIALOG_CONTENT_FILE_OPEN_FAILED);
                return;
            }

            // Runs before RPC initialization, and it can end this process if an older UI instance
            // does not close.
            KillUIProcess();
            LogMgr.LoggerManager.WriteInfo("<<<==================================Start==");
            try
            {
                // Each pass of the loop is a full SafeInit round of up to CHECK_SERVICE_RPC_INIT
                // attempts, and a failed round shows the no-service dialog and lowers the counter
                // by one. If the constant were 3, there would be at most 3 rounds, and initRetry
                // ends at 0 only when all of them failed.
                int initRetry = ConstantParam.INIT_SERVICE_RETRY_TIME;
                do
                {
                    if (SafeInit())
                    {
                        break;
                    }
                    else
                    {
                        ShowNoServiceDialog();
                        initRetry = initRetry - 1;
                        continue;
                    }
                } while (initRetry != 0);

                // Every round failed, so the application shuts down and the process exits with
                // code 0.
                if (initRetry == 0)
                {
                    //Need Install Service
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        LogMgr.LoggerManager.WriteError("GalvoRioService Is Running, This Application Will Exit");
                        System.Windows.Application.Current.Shutdown();
                        System.Environment.Exit(0);
                    });
                }

                // Status 1 is treated as a conflict, so startup stops here, before base.OnStartup
                // and before event registration.
                if (LoadDll.RpcGetServiceStatus() == 1)
                {
                    ShowInitErrorDialog(Dialogs.MessageBoxContextType.DIALOG_CONTENT_SOFTWARE_CONFLICT);
                    return;
                }

                // base.OnStartup raises the Startup event, so Startup handlers run only after the
                // checks above have passed.
                base.OnStartup(e);
                LoadDll.RegisterAllEvents();
                LogMgr.LoggerManager.WriteInfo("Register Service");

                // Returns at once, because the status polling runs on a thread-pool task.
                ReStartService();
            }
            catch (Exception ex)
            {
                // An exception from init, registration or launching the poller shuts the
                // application down.
                LogMgr.LoggerManager.WriteError("Register Service Error" + ex.Message);
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Returns true only when WinVerifyTrust accepts the file and the first comma-separated
        /// part of the signer subject equals the expected CN value exactly. A missing or unsigned
        /// file makes CreateFromSignedFile throw, which lands in the catch and yields false.
        /// </summary>
        private bool CheckDllSignature()
        {
            // The path is built from the application domain's base directory, not from the current
            // working directory.
            var domainBase = Path.Combine(Thread.GetDomain().BaseDirectory, "RpcClient.dll");
            try
            {
                var signFile = X509Certificate.CreateFromSignedFile(domainBase);
                var org = signFile.Subject.Split(',');
                if(IsTrustedFile(domainBase) && org.Length > 0 && org[0]=="CN=南京安来诺信息科技有限公司")
                {
                    LogMgr.LoggerManager.WriteInfo("valid dll, open it");
                    return true;
                }
                LogMgr.LoggerManager.WriteError("untrusted file or unexpected signer: " + signFile.Subject);
            }
            catch(Exception ex)
            {
                LogMgr.LoggerManager.WriteError("no signature: "+ex.Message);
            }
            return false;

        }

        /// <summary>
        /// Managed mirror of the native WINTRUST_FILE_INFO. Field order and Unicode marshaling must
        /// match the native layout, because the native side reads cbStruct as the size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Managed mirror of WINTRUST_DATA. dwUnionChoice tells the native side what pFile points
        /// at.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public int dwUIChoice;
            public int fdwRevocationChecks;
            public int dwUnionChoice;
            public IntPtr pFile;
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid action, ref WinTrustData data);

        /// <summary>
        /// Authenticode check of the file itself: its hash against the signature, and the signer's
        /// chain up to a trusted root. WinVerifyTrust gives 0 only for a trusted file.
        /// </summary>
        private static bool IsTrustedFile(string path)
        {
            // The file info is copied into unmanaged memory because WinTrustData holds it only as
            // a pointer.
            var fileInfo = new WinTrustFileInfo { cbStruct = Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = path };
            IntPtr pFile = Marshal.AllocHGlobal(fileInfo.cbStruct);
            try
            {
                // fDeleteOld is false because the block is freshly allocated and holds no earlier
                // structure.
                Marshal.StructureToPtr(fileInfo, pFile, false);
                // WTD_UI_NONE, WTD_REVOKE_NONE, WTD_CHOICE_FILE
                var data = new WinTrustData { cbStruct = Marshal.SizeOf(typeof(WinTrustData)), dwUIChoice = 2, dwUnionChoice = 1, pFile = pFile };
                // WINTRUST_ACTION_GENERIC_VERIFY_V2
                var action = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
                // dwStateAction stays 0, so no verification state is left open that would need a
                // closing call. hwnd is zero, so no window is used as the parent.
                return WinVerifyTrust(IntPtr.Zero, ref action, ref data) == 0;
            }
            finally
            {
                // DestroyStructure releases the unmanaged copy of the path string made by
                // StructureToPtr before the block itself is freed.
                Marshal.DestroyStructure(pFile, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(pFile);
            }
        }

        /// <summary>
        /// Tries RpcClientInitialize up to CHECK_SERVICE_RPC_INIT times, where a return of 0 means
        /// success, and sleeps CHECK_SERVICE_INTERVAL ms after each failure. For example, a limit
        /// of 5 gives attempts with retry at 0 through 4. Called from OnStartup, it blocks the UI
        /// thread while it waits.
        /// </summary>
        bool SafeInit()
        {
            int retry = 0;
            while (retry++ < ConstantParam.CHECK_SERVICE_RPC_INIT)
            {
                if (LoadDll.RpcClientInitialize() == 0)
                {
                    return true;
                }
                LogMgr.LoggerManager.WriteError("Retry to open rpc port");
                Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }
            return false;
        }

        /// <summary>
        /// Polls until the status call returns 2, the value ReStartService treats as ready, for at
        /// most CHECK_SERVICE_ON_INIT tries with the same interval between them.
        /// </summary>
        bool CheckServiceReady()
        {
            int retry = 0;
            while (retry++ < ConstantParam.CHECK_SERVICE_ON_INIT)
            {
                if(LoadDll.RpcGetServiceStatus() == 2)
                {
                    return true;
                }
                LogMgr.LoggerManager.WriteError("Waiting for service ready");
                Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
            }
            return false;
        }
        /// <summary>
        /// Dispatcher.Invoke runs the dialog synchronously on the UI thread, so a caller on the
        /// polling task waits until the dialog closes. The dialog's result is not used.
        /// </summary>
        void ShowNoServiceDialog()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var myMessageBox = new MyMessageBox();
                myMessageBox.ShowDialog("1", MessageBoxContextType.DIALOG_CONTENT_NOSERVICE, MessageBoxButton.NoService);
            });
        }
        /// <summary>
        /// The process exits only when the result is yes. Otherwise the method returns, and callers
        /// end their own work after it.
        /// </summary>
        void ShowInitErrorDialog(MessageBoxContextType messageBoxContextType)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(()=>
            {
                var myMessageBox = new MyMessageBox();
                var result = myMessageBox.ShowDialog("1", messageBoxContextType, MessageBoxButton.OK);
                if (result.IsYes)
                {
                    LogMgr.LoggerManager.WriteError("GalvoRioService Is Running, This Application Will Exit");
                    System.Windows.Application.Current.Shutdown();
                    System.Environment.Exit(0);
                }
            });
        }

        protected override void OnExit(ExitEventArgs e)
        {
            LogMgr.LoggerManager.WriteInfo("<<<==================================End==");
            LogMgr.LoggerManager.WriteInfo("RpcUnregisterEvent START");
            LoadDll.RpcUnregisterEvent();
            base.OnExit(e);
            LogMgr.LoggerManager.WriteInfo("RpcUnregisterEvent END");
        }

        /// <summary>
        /// The key is created if missing and opened writable, because HasGranted may be written
        /// below. A missing language value counts as 2052.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //存储注册表的Key
            var key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Galvorio\\MouseCrossing", true);
            string language = (string) key.GetValue("MouseCrossingUI_Language");
            if (language == null)//不设置注册表的值时，语言默认是简体
            {
                language = "2052";
            }
            LogMgr.LoggerManager.WriteInfo("lang:"+language);
            // 2052 and 1033 are the Windows LCIDs for Simplified Chinese and US English, and they
            // map to language indexes 0 and 1. Any other value leaves the current language as it
            // is.
            if (language == "2052")
            {
                Util.SetSoftCurrentLanguage(0);
            }
            else if (language == "1033")
            {
                Util.SetSoftCurrentLanguage(1);
            }

            Application app = Application.Current;

            // On the first start the welcome window is shown, and consent and auto-start are
            // reset. The setting is saved before the registry write, so this branch runs only once
            // even if that write fails.
            if (MouseCrossingUI.Properties.Settings.Default.IsFirstStartApp)
            {
                //这里重置权限授权状态
                MainView.IsFirstInit = true;
                MouseCrossingUI.Properties.Settings.Default.IsFirstStartApp = false;
                MouseCrossingUI.Properties.Settings.Default.Save();

                app.StartupUri = new Uri("Dialogs/WelcomeWindow.xaml", UriKind.RelativeOrAbsolute);
                try
                {
                    LogMgr.LoggerManager.WriteInfo("Reset Privacy and AutoStart setting");
                    // If this write throws, the exception is only logged, and the auto-start call
                    // after it is skipped as well.
                    key.SetValue("HasGranted", "false");

                    //设置自启动
                    LoadDll.RpcSetAutoStartFlag(false);
                }
                catch (Exception ex)
                {
                    LogMgr.LoggerManager.WriteError("SET INTO Registry ERROR : " + ex.Message);
                }
            }
            else
            {
                // Later starts open the main window only when HasGranted exists and is not
                // "false". A missing value also leads to the welcome window.
                string hasGranted = (string)key.GetValue("HasGranted");
                if (hasGranted == null || hasGranted == "false")
                    app.StartupUri = new Uri("Dialogs/WelcomeWindow.xaml", UriKind.RelativeOrAbsolute);
                else
                    app.StartupUri = new Uri("MainWindow.xaml", UriKind.RelativeOrAbsolute);
            }
        }

        /// <summary>
        /// Asks other processes with the UI's name to close by sending a close message to their
        /// main window, checking again about every 200 ms, up to KILL_UI_PROCESS_RETRY_TIME times.
        /// When exactly one process has that name, it is taken to be this one and the method
        /// returns.
        /// </summary>
        private void KillUIProcess()
        {
            var currentProcess = Process.GetCurrentProcess();
            int retry = 0;
            do
            {
                var processes = Process.GetProcessesByName("MouseCrossingUI");

                if (processes.Length == 1)
                {
                    return;
                }
                try
                {
                    // Picks the first process whose Id differs from this one, so with several old
                    // instances one is asked to close per pass.
                    var oldProcess = processes.FirstOrDefault(o => !o.Id.Equals(currentProcess.Id));
                    oldProcess?.CloseMainWindow();
                    Thread.Sleep(200);
                }
                catch (Exception ex)
                {
                    LogMgr.LoggerManager.WriteError(ex.Message);
                }

                ++retry;
            } while (retry < ConstantParam.KILL_UI_PROCESS_RETRY_TIME);

            // More than one instance still running after the retries means an older one stayed
            // open, so this new instance exits instead.
            if (Process.GetProcessesByName("MouseCrossingUI").Length > 1)
            {
                LogMgr.LoggerManager.WriteError("Can't Kill previous Mouse Crossing UI Application!");
                System.Windows.Application.Current.Shutdown();
                System.Environment.Exit(0);
            }

        }

        /// <summary>
        /// A task that polls the service status every CHECK_SERVICE_INTERVAL ms and stops only on
        /// status 1, after showing the conflict dialog. Status 2 resets the watchdog and the close
        /// delay. Status 0 closes the RPC client once the delay has run down, and reopens it and
        /// re-registers events when the service process exists. The three locals are captured by
        /// the lambda and are changed only by this task.
        /// </summary>
        public void ReStartService()
        {
            bool rpcHasOpened = true;
            int delayCloseRpc = 0;
            int watchDog = 0;
            Task.Run(() =>
            {
                while (true)
                {
                    var serverStatus = LoadDll.RpcGetServiceStatus();
                    if (serverStatus == 1)
                    {
                        ShowInitErrorDialog(Dialogs.MessageBoxContextType.DIALOG_CONTENT_SOFTWARE_CONFLICT);
                        return;
                    }
                    if (serverStatus == 0)
                    {
                        //service is not running,need close rpc first
                        if (rpcHasOpened)
                        {
                            // delayCloseRpc starts at 0, so the first status-0 poll closes the
                            // client at once. After a reopen it is set to DELAY_CLOSE_RPC, and the
                            // close waits: with 10, it happens on the eleventh consecutive
                            // status-0 poll.
                            if (delayCloseRpc-- == 0)
                            {
                                LoadDll.RpcClientClose();
                                rpcHasOpened = false;
                            }
                        }
                        // A reopen is tried only while the service process exists, once per poll,
                        // until RpcClientInitialize returns 0.
                        if (Process.GetProcessesByName("MouseCrossingService").Length > 0)
                        {
                            if (!rpcHasOpened)
                            {
                                LogMgr.LoggerManager.WriteInfo("SERVICE RESTART");
                                if (LoadDll.RpcClientInitialize() == 0)
                                {
                                    delayCloseRpc = ConstantParam.DELAY_CLOSE_RPC;//service is restart,Insert 10 seconds delay to server
                                    LogMgr.LoggerManager.WriteInfo("SERVICE RESTART SUCCESS");
                                    LoadDll.RegisterAllEvents();
                                    rpcHasOpened = true;
                                }
                                else
                                {
                                    LogMgr.LoggerManager.WriteInfo("SERVICE RESTART FAIL");
                                }
                            }
                        }
                    }
                    if (serverStatus == 2)
                    {
                        watchDog = 0;
                        delayCloseRpc = 0;
                    }
                    // The watchdog counts polls since the status was last 2. When it reaches
                    // CHECK_SERVICE_WATCHDOG_TIME, the no-service dialog blocks this loop until it
                    // is dismissed, and then the count starts over.
                    if (++watchDog == ConstantParam.CHECK_SERVICE_WATCHDOG_TIME)
                    {
                        LogMgr.LoggerManager.WriteError("Service is not Ready, This Application Will Exit");
                        ShowNoServiceDialog();
                        watchDog = 0;
                    }
                    Thread.Sleep(ConstantParam.CHECK_SERVICE_INTERVAL);
                }
            });
        }
    }
}
