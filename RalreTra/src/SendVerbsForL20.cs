/*
 * Runs a fixed power-up sequence, and a separate power-down sequence, by launching an embedded
 * command-line tool once for each eight-character hex verb string. At construction the class reads
 * one registry value; when it reads as true, the tool's bytes are written to the temp folder and
 * the instance is Enabled. Setting bPowerUpL20 to true starts a BackgroundWorker that calls the
 * PowerUp step methods in a fixed order and reports progress from 1 to 100 through bindable
 * properties. Every verb is run synchronously through cmd.exe, so the order of verbs inside and
 * across the steps is the order they reach the tool.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Diagnostics;
using System.ComponentModel;
using RalreTra.Properties;
using TelneRia;


namespace RalreTra
{
    /// <summary>
    /// Deriving from DependencyObject supplies the Dispatcher of the thread that constructed the
    /// instance, which OpenProgressPopup uses. INotifyPropertyChanged lets WPF bindings follow
    /// Exists, Enabled, progress and the popup flag.
    /// </summary>
    public class SendVerbsForL20 : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Full path of the extracted tool. It is assigned only by PrepareEmbeddedAppForUse, which
        /// runs only when Enabled is true at construction, and every command sent with bIsSendVerb
        /// true is prefixed with it.
        /// </summary>
        string sSendVerbPathAndFileName;
        /// <summary>
        /// A thread to use for heavy IO stuff
        /// </summary>        
        private BackgroundWorker _bgwProgressUpdateAsyncThread = null;

        // Create the OnPropertyChanged method to raise the event

        #region Properties

        #region NotifyPropertyChanged Event and Method Stuff

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged synchronously on whichever thread calls it; only the
        /// OpenProgressPopup setter defers the raise to the dispatcher.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        bool _exists;
        /// <summary>
        /// True when the registry value read in DetermineSVExistance could be read at all, whatever
        /// it contains.
        /// </summary>
        public bool Exists
        {
            get
            {
                return _exists;
            }
            set
            {
                _exists = value;
                OnPropertyChanged("Exists");
            }
        }

        bool _enabled;
        /// <summary>
        /// True only when the registry value exists and Convert.ToBoolean turns it into true;
        /// otherwise it keeps its default of false.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        private int _powerUpPercentComplete;

        /// <summary>
        /// Progress for the power-up run, from 0 to 100. The worker reports 1, then 5 to 85 in
        /// steps of 4, then 90, 95 and 99, and the completion handler sets 100.
        /// </summary>
        public int PowerUpPercentComplete
        {
            get
            {
                return _powerUpPercentComplete;
            }
            set
            {
                _powerUpPercentComplete = value;
                OnPropertyChanged("PowerUpPercentComplete");
                
            }
        }

        private bool _openProgressPopup;

        /// <summary>
        /// Popup visibility flag; PowerUpACD clears it at the end of the worker's sequence.
        /// </summary>
        public bool OpenProgressPopup
        {
            get { return _openProgressPopup; }
            set 
            { 
                _openProgressPopup = value;
                // The field changes at once, but the notification is queued on the constructing
                // thread's dispatcher. PowerUpACD sets this from the worker thread, and queuing
                // the raise there keeps bound listeners on the dispatcher thread; they see the
                // change only after the queued item runs.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)(() =>
                    {
                        OnPropertyChanged("OpenProgressPopup");
                    }
                    )); 
            }
        }

        private bool _isAppStartUp;

        /// <summary>
        /// Cleared by PowerUpACD at the end of the power-up sequence; no code in this class sets it
        /// to true.
        /// </summary>
        public bool IsAppStartUp
        {
            get
            {
                return _isAppStartUp;
            }
            set
            {
                _isAppStartUp = value;
                OnPropertyChanged("IsAppStartUp");
            }
        }

        private bool _bPowerUpL20;

        /// <summary>
        /// Trigger for the power-up sequence. Writing true starts or resumes the worker; writing
        /// false only records the value and raises the notification, and it does not stop a run
        /// already in progress.
        /// </summary>
        public bool bPowerUpL20
        {
            get
            {
                return _bPowerUpL20;
            }
            set
            {
                _bPowerUpL20 = value;
                OnPropertyChanged("bPowerUpL20");
                // A second true written during a run does not restart it, because
                // CreateAsynchronousThread skips a worker that is busy.
                if (value)
                {
                    CreateAsynchronousThread();
                }
                
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The registry read and the write of the tool to the temp folder happen inside the
        /// constructor. Construct the instance on the thread whose dispatcher should receive the
        /// popup notifications.
        /// </summary>
        public SendVerbsForL20()
        {
            InitializeSendVerbsForL20Class();           
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets Exists and Enabled from the registry and prepares the tool only when Enabled ends
        /// up true.
        /// </summary>
        private void InitializeSendVerbsForL20Class()
        {
            // When the value cannot be read, Enabled is never assigned and stays false, so nothing
            // else below runs.
            if (DetermineSVExistance())
            {
                object oDemoModeRegKeyValueRead = null;
                RegKey rkLocalReadKey = new RegKey();
                rkLocalReadKey.Copy(BindingRegKeys.rkSendVerbsForDemo);

                // The same value is read a second time here. Convert.ToBoolean accepts a bool, a
                // number (non-zero gives true) or the strings "True" or "False" in any case; any
                // other string throws FormatException out of the constructor.
                if (CRegistryIO.ReadKey(rkLocalReadKey, out oDemoModeRegKeyValueRead))
                {
                    Enabled = Convert.ToBoolean(oDemoModeRegKeyValueRead);
                }
                else
                {
                    Enabled = false;
                }
            }

            // Enabled can only be true here if the registry branch above set it.
            if (Enabled)
            {
                // The tool must be on disk before any verb runs, because every send-verb command
                // starts with its path.
                PrepareEmbeddedAppForUse();
                // Progress and the popup are reset only for an enabled instance; a disabled one
                // keeps their defaults of 0 and false.
                PowerUpPercentComplete = 0;
                OpenProgressPopup = false;
            }
        }
        /// <summary>
        /// Returns true and sets Exists when the value can be read. The content of the value is not
        /// examined here; InitializeSendVerbsForL20Class converts it afterwards.
        /// </summary>
        private bool DetermineSVExistance()
        {
            bool bLocalOperationSucceded = false;

            object oSendVerbsForDemoKeyValueRead = null;
            RegKey rkLocalReadKey = new RegKey();
            rkLocalReadKey.Copy(BindingRegKeys.rkSendVerbsForDemo);

            if (CRegistryIO.ReadKey(rkLocalReadKey, out oSendVerbsForDemoKeyValueRead))
            {
                Exists = true;
                bLocalOperationSucceded = true;
            }
            else
            {
                Exists = false;
            }

            return bLocalOperationSucceded;

        }

        /// <summary>
        /// Copies the embedded tool into the temp folder and records its path.
        /// </summary>
        private void PrepareEmbeddedAppForUse()
        {
            Byte[] resSendVerbs = Resources.SendVerb;
            // GetTempPath ends with a directory separator, so a temp folder of C:\Temp\ gives
            // C:\Temp\SendVerb.exe.
            sSendVerbPathAndFileName = (System.IO.Path.GetTempPath()) + "SendVerb.exe";
            // WriteAllBytes overwrites a file already at that path, so each construction refreshes
            // the copy.
            System.IO.File.WriteAllBytes(sSendVerbPathAndFileName, resSendVerbs);
             
        }

        /// <summary>
        /// Runs one command and blocks until it ends. With bIsSendVerb true, verb 02450014 and path
        /// C:\Temp\SendVerb.exe become "C:\Temp\SendVerb.exe" 02450014, which is passed to cmd.exe
        /// as /c "C:\Temp\SendVerb.exe" 02450014.
        /// </summary>
        private void ExecuteCommand(string command, bool bIsSendVerb)
        {
            if (bIsSendVerb)
            {
                string sTemp = command;
                // The quotes keep a temp path that contains spaces as one argument to cmd.exe.
                command = "\"" + sSendVerbPathAndFileName + "\" " + sTemp;
            }
            // With UseShellExecute false and CreateNoWindow true, no console window opens for each
            // of the many short-lived processes.
            ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
            processInfo.CreateNoWindow = true;
            processInfo.UseShellExecute = false;
 
        	Process process = Process.Start(processInfo);

            // Waiting here keeps the verbs strictly in order, since the next process starts only
            // after this one exits. The exit code is not read, so a failing verb does not stop the
            // sequence.
            process.WaitForExit();
            process.Close();
        }

        /// <summary>
        /// Executes the array of passed in passed in commands
        /// </summary>
        /// <param name="commands"></param>
        /// <param name="bIsSendVerb"></param>
        private void ExecuteCommands(string[] commands, bool bIsSendVerb)
        {
            // Runs each command in turn, the same way ExecuteCommand does.
            Process process = new Process();

            // With bIsSendVerb true, the caller's array elements are rewritten in place. This
            // stays correct because both verb builders below return a fresh array on every call,
            // so no element gets the tool path twice.
            for(int i = 0; i < commands.Count(); i++)
            {
                if (bIsSendVerb)
                {
                    string sTemp = commands[i];
                    // For example, element 0244000B becomes "C:\Temp\SendVerb.exe" 0244000B when
                    // the tool sits at C:\Temp\SendVerb.exe.
                    commands[i] = "\"" + sSendVerbPathAndFileName + "\" " + sTemp;
                }
                ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", "/c " + commands[i]);
                processInfo.CreateNoWindow = true;
                processInfo.UseShellExecute = false;

                process = Process.Start(processInfo);
                // Each process is awaited before the next starts, so the array's order is the
                // order of execution.
                process.WaitForExit();
                process.Close();
            }
            process.Close();
            
        }

        /// <summary>
        /// Creates a thread to manage the processing of the necessary IO event cycles
        /// </summary>
        public void CreateAsynchronousThread()
        {
            // Handlers are attached only when the worker is first created. Attaching them again on
            // later calls would make each progress report be handled more than once.
            if (_bgwProgressUpdateAsyncThread == null)
            {
                _bgwProgressUpdateAsyncThread = new System.ComponentModel.BackgroundWorker();
                // BackgroundWorker.ReportProgress throws InvalidOperationException unless
                // WorkerReportsProgress is true, and the DoWork handler reports after every step.
                _bgwProgressUpdateAsyncThread.WorkerReportsProgress = true;
                _bgwProgressUpdateAsyncThread.DoWork += new System.ComponentModel.DoWorkEventHandler(this.WorkerDoWork_DoTheWorkEvent);

                _bgwProgressUpdateAsyncThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._bgwProgressUpdateAsyncThread_RunWorkerCompleted);
                _bgwProgressUpdateAsyncThread.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this._bgwProgressUpdateAsyncThread_ProgressChanged);

                if (_bgwProgressUpdateAsyncThread.IsBusy != true)
                {
                    _bgwProgressUpdateAsyncThread.RunWorkerAsync();
                }
            }
            else
            {
                // A request that arrives while the worker is busy is dropped rather than queued,
                // so only one power-up sequence runs at a time.
                if (_bgwProgressUpdateAsyncThread.IsBusy != true)
                {
                    _bgwProgressUpdateAsyncThread.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Runs the whole power-up verb sequence on the worker thread,
        /// reporting progress after each step
        /// </summary>
        public void WorkerDoWork_DoTheWorkEvent(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread. Each step blocks until its tool processes exit, so the
            // gaps between reports reflect the real time each step takes.
            BackgroundWorker worker = sender as BackgroundWorker;
            // Progress starts at 1 so the bar moves before the first step, which runs 31 verbs,
            // has finished.
            worker.ReportProgress(1);
            PowerUpL20(); // Power It Up
            worker.ReportProgress(5);
            PowerUpL20Part2();
            worker.ReportProgress(9);
            PowerUpL20Part3();
            worker.ReportProgress(13);
            PowerUpL20Part4();
            worker.ReportProgress(17);
            PowerUpL20Part5();
            worker.ReportProgress(21);
            PowerUpL20Part6();
            worker.ReportProgress(25);
            PowerUpL20Part7(); // Power It Up
            worker.ReportProgress(29);
            PowerUpL20Part8();
            worker.ReportProgress(33);
            PowerUpL20Part9();
            worker.ReportProgress(37);
            PowerUpL20Part10();
            worker.ReportProgress(41);
            PowerUpL20Part11(); // Power It Up
            worker.ReportProgress(45);
            PowerUpL20Part12();
            worker.ReportProgress(49);
            PowerUpL20Part13();
            worker.ReportProgress(53);
            PowerUpL20Part14();
            worker.ReportProgress(57);
            PowerUpL20Part15();
            worker.ReportProgress(61);
            PowerUpL20Part16(); // Power It Up
            worker.ReportProgress(65);
            PowerUpL20Part17();
            worker.ReportProgress(69);
            PowerUpL20Part18();
            worker.ReportProgress(73);
            PowerUpL20Part19();
            worker.ReportProgress(77);
            PowerUpL20Part20();
            worker.ReportProgress(81);
            PowerUpL20Part21();
            worker.ReportProgress(85);
            // Steps 1 to 21 each move progress by 4 (1 up to 85); the last three steps use 5, 5
            // and 4, ending at 99.
            PowerUpDACHPE1();
            worker.ReportProgress(90);
            ManualAppleHSSwitches();
            worker.ReportProgress(95);
            PowerUpACD();
            // 99 is the last value reported here; the completion handler supplies 100.
            worker.ReportProgress(99);
           
        }
        /// <summary>
        /// BackgroundWorker raises ProgressChanged through the synchronization context captured by
        /// RunWorkerAsync, so a run started from the UI thread updates the bound property there.
        /// </summary>
        private void _bgwProgressUpdateAsyncThread_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            //Set the progress bar value with the event arg progress percentage value
            PowerUpPercentComplete = e.ProgressPercentage;
        }
        /// <summary>
        /// Sets 100 each time the worker finishes, whether or not a step threw, since the event
        /// arguments are not examined.
        /// </summary>
        public void _bgwProgressUpdateAsyncThread_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            PowerUpPercentComplete = 100;
        }
        /// <summary>
        /// Builds the first verb list and discards it; no process is started.
        /// </summary>
        public void PowerUpTest()
        {
            // step 1
            GetFirstSetOfPowerUpL20Verbs();
        }

        /// <summary>
        /// Same as PowerUpTest: the list is built and discarded, and nothing runs.
        /// </summary>
        public void PowerUpTest2()
        {
            GetFirstSetOfPowerUpL20Verbs();
        }

        /// <summary>
        /// First step of the sequence: the 31 verbs from GetFirstSetOfPowerUpL20Verbs, run one
        /// process each.
        /// </summary>
        public void PowerUpL20()
        {
            ExecuteCommands(GetFirstSetOfPowerUpL20Verbs(), true);
        }

        public void PowerUpL20Part2()
        {
            // sArgs is reused for every pair. GetI2CWriteVerbs copies the two strings into new
            // verbs at call time, so overwriting sArgs later does not change verbs already sent.
            string[] sArgs = new string[2];
            //step 2
            sArgs[0] = "0B";
            sArgs[1] = "30";
            // Pair 0B and 30 expands to 11 verbs, two of which are 0244000B and 02440030. This
            // step's five pairs therefore start 55 processes.
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "0C";
            sArgs[1] = "09";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "0A";
            sArgs[1] = "59";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "06";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "07";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }

        public void PowerUpL20Part3()
        {
            // Five pair writes, 55 processes; the pairs are sent in the order written.
            string[] sArgs = new string[2];
            sArgs[0] = "08";
            sArgs[1] = "5C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "09";
            sArgs[1] = "C0";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "33";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "0F";
            sArgs[1] = "11";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "11";
            sArgs[1] = "1C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }

        public void PowerUpL20Part4()
        {
            // Five more pair writes. The order of pairs across steps is kept exactly, since each
            // process finishes before the next starts.
            string[] sArgs = new string[2];
            sArgs[0] = "36";
            sArgs[1] = "44";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "37";
            sArgs[1] = "9D";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "38";
            sArgs[1] = "9E";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "2D";
            sArgs[1] = "07";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "2E";
            sArgs[1] = "0A";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part5()
        {
            // Seven pair writes, 77 processes, more than any other pair-only step, though progress
            // still moves by 4.
            string[] sArgs = new string[2];
            sArgs[0] = "2F";
            sArgs[1] = "09";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "30";
            sArgs[1] = "0C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "31";
            sArgs[1] = "0D";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "32";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "33";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "34";
            sArgs[1] = "3F";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "35";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }

        public void PowerUpL20Part6()
        {
            string[] sArgs = new string[2];
            // Direct verbs such as this one go straight to the tool with no I2C wrapping; here
            // they come before and after the pair 06 and 00.
            ExecuteCommand("000F0000", true);
            sArgs[0] = "06";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true);
            sArgs[0] = "0B";
            sArgs[1] = "1C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "11";
            sArgs[1] = "14";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part7()
        {
            string[] sArgs = new string[2];
            // Two direct verbs go ahead of this step's three pair writes; the pairs that follow
            // repeat the first three of PowerUpL20Part2 in the same order.
            ExecuteCommand("02450014", true);
            ExecuteCommand("02440082", true);
            sArgs[0] = "0B";
            sArgs[1] = "30";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "0C";
            sArgs[1] = "09";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "0A";
            sArgs[1] = "59";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part8()
        {
            // Five pair writes, 55 processes.
            string[] sArgs = new string[2];
            sArgs[0] = "06";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "07";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "08";
            sArgs[1] = "5C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "09";
            sArgs[1] = "C0";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "33";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part9()
        {
            // Five pair writes; the last pair sends 7F for 35, where PowerUpL20Part5 sent 80.
            string[] sArgs = new string[2];
            sArgs[0] = "0F";
            sArgs[1] = "11";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "11";
            sArgs[1] = "1C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "37";
            sArgs[1] = "9D";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "38";
            sArgs[1] = "9E";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "35";
            sArgs[1] = "7F";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part10()
        {
            string[] sArgs = new string[2];
            // Same direct-verb bracketing around the pair 06 and 00 as in PowerUpL20Part6.
            ExecuteCommand("000F0000", true);
            sArgs[0] = "06";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true);
            sArgs[0] = "0B";
            sArgs[1] = "1C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part11()
        {
            // One pair write, then three direct verbs, then one more pair write.
            string[] sArgs = new string[2];
            sArgs[0] = "11";
            sArgs[1] = "14";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("00171509", true);
            ExecuteCommand("02450014", true);
            ExecuteCommand("02440080", true);
            sArgs[0] = "0B";
            sArgs[1] = "30";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part12()
        {
            // Five pair writes, 55 processes.
            string[] sArgs = new string[2];
            sArgs[0] = "0C";
            sArgs[1] = "09";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "0A";
            sArgs[1] = "59";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "06";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "07";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "08";
            sArgs[1] = "5C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part13()
        {
            // Five pair writes, 55 processes.
            string[] sArgs = new string[2];
            sArgs[0] = "09";
            sArgs[1] = "C0";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "33";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "0F";
            sArgs[1] = "11";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "11";
            sArgs[1] = "1C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "36";
            sArgs[1] = "44";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part14()
        {
            // Five pair writes, 55 processes.
            string[] sArgs = new string[2];
            sArgs[0] = "37";
            sArgs[1] = "9D";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "38";
            sArgs[1] = "9E";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "2D";
            sArgs[1] = "07";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "2E";
            sArgs[1] = "0A";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "2F";
            sArgs[1] = "09";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part15()
        {
            // Five pair writes, 55 processes.
            string[] sArgs = new string[2];
            sArgs[0] = "30";
            sArgs[1] = "0C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "31";
            sArgs[1] = "0D";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "32";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "33";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "34";
            sArgs[1] = "3F";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part16()
        {
            // A pair write, then the direct-verb bracketing around the pair 06 and 00, then one
            // more pair.
            string[] sArgs = new string[2];
            sArgs[0] = "35";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true);
            sArgs[0] = "06";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true);
            sArgs[0] = "0B";
            sArgs[1] = "1C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part17()
        {
            string[] sArgs = new string[2];
                        
            // Two pair writes, two direct verbs, then a final pair.
            sArgs[0] = "10";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "11";
            sArgs[1] = "14";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("02450014", true);
            ExecuteCommand("02440082", true);
            sArgs[0] = "0B";
            sArgs[1] = "30";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part18()
        {
            // Five pair writes, 55 processes.
            string[] sArgs = new string[2];
            sArgs[0] = "0C";
            sArgs[1] = "09";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "0A";
            sArgs[1] = "59";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "06";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "07";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "08";
            sArgs[1] = "5C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part19()
        {
            // Five pair writes, 55 processes.
            string[] sArgs = new string[2];
            sArgs[0] = "09";
            sArgs[1] = "C0";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "33";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "0F";
            sArgs[1] = "11";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "11";
            sArgs[1] = "1C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "37";
            sArgs[1] = "9D";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }
        public void PowerUpL20Part20()
        {
            // Two pair writes, then the direct-verb bracketing around the pair 06 and 00, ending
            // on a direct verb.
            string[] sArgs = new string[2];
            sArgs[0] = "38";
            sArgs[1] = "9E";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "35";
            sArgs[1] = "7F";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true);
            sArgs[0] = "06";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true);
        }
        public void PowerUpL20Part21()
        {
            // Three pair writes, 33 processes; this is the last of the numbered steps before the
            // direct-verb steps.
            string[] sArgs = new string[2];
            sArgs[0] = "0B";
            sArgs[1] = "1C";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "00";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "11";
            sArgs[1] = "14";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
        }

        /// <summary>
        /// Eight direct verbs. In the worker's order this runs after PowerUpDACHPE1 and before
        /// PowerUpACD.
        /// </summary>
        public void ManualAppleHSSwitches()
        {
            ExecuteCommand("00170500", true); // Power Down
            ExecuteCommand("02470301", true); // Point AIC 350 at MCP
            ExecuteCommand("02450019", true);
            ExecuteCommand("02440000", true);
            ExecuteCommand("0245001A", true);
            ExecuteCommand("024400A6", true);
            ExecuteCommand("01870500", true);// Audio Switch Enables
            ExecuteCommand("01870724", true);

        }
        /// <summary>
        /// Sixteen direct verbs with no pair writes; in the worker's order it runs right after
        /// PowerUpL20Part21.
        /// </summary>
        public void PowerUpDACHPE1()
        {
            // The first part powers down all gain blocks on the DACHPE L20
            ExecuteCommand("00170500", true); // power down out 1
            ExecuteCommand("00270500", true); // power down out 2
            ExecuteCommand("00370500", true); // power down out 3
            ExecuteCommand("00470500", true); // power down out 4
            ExecuteCommand("00570500", true); // power down out 5
            ExecuteCommand("01070500", true); // power down in 1 config
            ExecuteCommand("01170500", true); // power down in 2 config
            ExecuteCommand("01270500", true); // power down in 3 config
            ExecuteCommand("01370500", true); // power down in 4 config
            ExecuteCommand("01470500", true); // power down in 5 config

            // These six verbs run only after the ten verbs above have finished.
            ExecuteCommand("0023B07F", true); // non length dependant verbs for now
            ExecuteCommand("0033B07F", true); // non length dependant verbs for now
            ExecuteCommand("0043B07F", true); // non length dependant verbs for now
            ExecuteCommand("0053B07F", true); // non length dependant verbs for now
            ExecuteCommand("0103B042", true); // non length dependant verbs for now
            ExecuteCommand("010707C0", true); // non length dependant verbs for now
        }
        /// <summary>
        /// Last step of the worker's sequence: 29 direct verbs, then the popup and start-up flags
        /// are cleared.
        /// </summary>
        public void PowerUpACD()
        {
            // The first part powers down the gain blocks
            ExecuteCommand("00170500", true);
            ExecuteCommand("00670500", true);
            ExecuteCommand("00770500", true);
            ExecuteCommand("00870500", true);
            ExecuteCommand("00970500", true);
            ExecuteCommand("01570500", true);
            ExecuteCommand("01670500", true);
            ExecuteCommand("01770500", true);
            ExecuteCommand("01870500", true);

            // Block 1 Reg. Writes
            ExecuteCommand("00637033", true);
            ExecuteCommand("00737033", true);
            ExecuteCommand("00837033", true); // Block 3 Reg. Writes
            ExecuteCommand("00937033", true);
            ExecuteCommand("01537000", true); // Block 5 Reg. Writes
            ExecuteCommand("01637000", true);
            ExecuteCommand("01737000", true);
            ExecuteCommand("01837000", true);
            ExecuteCommand("01937000", true);
            ExecuteCommand("01A37000", true);
            ExecuteCommand("01B37000", true);
            ExecuteCommand("01C37000", true);

            // Enable Everything
            ExecuteCommand("01770720", true);
            ExecuteCommand("01570724", true);
            ExecuteCommand("01670724", true);
            ExecuteCommand("01870724", true);

            // This runs on the worker thread. OpenProgressPopup queues its notification on the
            // dispatcher, while IsAppStartUp raises its notification at once on the worker thread.
            OpenProgressPopup = false;
            IsAppStartUp = false;
        }

        /// <summary>
        /// Runs synchronously on the calling thread and is not part of the worker's sequence, so a
        /// call from the UI thread blocks it until all processes finish. It sends 31 direct verbs
        /// and 20 pair writes of 11 verbs each, 251 processes in all.
        /// </summary>
        public void PowerDownL20()
        {
            string[] sArgs = new string[2];
            
            // The first nine verbs are direct; the pair writes start after them.
            ExecuteCommand("00170500", true);
            ExecuteCommand("00171503", true);
            ExecuteCommand("0017160F", true);
            ExecuteCommand("0017170F", true);
            ExecuteCommand("02470301", true);
            ExecuteCommand("02450000", true); // 250 page 1
            ExecuteCommand("02440089", true);
            ExecuteCommand("02450014", true); // step 2
            ExecuteCommand("02440080", true);
            // The first of four similar rounds: four pair writes, two direct verbs, the pair 06
            // and 85, then direct verbs that lead into the next round.
            sArgs[0] = "0F";
            sArgs[1] = "11";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "33";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "06";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "07";
            sArgs[1] = "FE";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true); // wait
            ExecuteCommand("000F0000", true); // wait
            // break
            sArgs[0] = "06";
            sArgs[1] = "85";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true); // wait
            ExecuteCommand("02450014", true);
            ExecuteCommand("02440082", true);
            sArgs[0] = "0F";
            sArgs[1] = "11";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "33";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "06";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "07";
            sArgs[1] = "FE";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true); // wait
            ExecuteCommand("000F0000", true); // wait
            sArgs[0] = "06";
            sArgs[1] = "85";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true); // wait
            // This round is preceded by one extra direct verb that the other rounds lack.
            ExecuteCommand("00171509", true);
            ExecuteCommand("02450014", true);
            ExecuteCommand("02440080", true);
            sArgs[0] = "0F";
            sArgs[1] = "11";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "33";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "06";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "07";
            sArgs[1] = "FE";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true); // wait
            ExecuteCommand("000F0000", true); // wait
            sArgs[0] = "06";
            sArgs[1] = "85";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true); // wait
            ExecuteCommand("02450014", true);
            ExecuteCommand("02440082", true);
            sArgs[0] = "0F";
            sArgs[1] = "11";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "10";
            sArgs[1] = "33";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "06";
            sArgs[1] = "80";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            sArgs[0] = "07";
            sArgs[1] = "FE";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true); // wait
            ExecuteCommand("000F0000", true); // wait
            sArgs[0] = "06";
            sArgs[1] = "85";
            ExecuteCommands(GetI2CWriteVerbs(sArgs), true);
            ExecuteCommand("000F0000", true); // wait
            // The last direct verbs run after the fourth round has finished.
            ExecuteCommand("00171500", true);
            ExecuteCommand("0017160F", true); // UV - Not required anywhere, but Pg. 383 within schematic for MCP1-HPE2, second revision, indicates that a microprocessor control line allows popup startup mute to be controlled by software.
            ExecuteCommand("0017170F", true); // LV - Not required anywhere, but Pg. 383 within schematic for MCP1-HPE2, second revision, indicates that a microprocessor control line allows popup startup mute to be controlled by software.
        }
        /// <summary>
        /// Returns a new 31-element array on each call. ExecuteCommands rewrites the elements it
        /// receives, so a shared array here would be prefixed again on a second run.
        /// </summary>
        private string[] GetFirstSetOfPowerUpL20Verbs()
        {
            string[] strArg = {"00170500","02470301","02450000","02440080","0245000C","02440400",
                                  "02441F1F","02441F1F","02441F1F","00B70500","01E70740","00B72D01",
                                  "00A70500","01D70740","00A72D01","02450010","02444043","02444649",
                                  "02444C4F","00D70500","02070720","00D72D01","00171500","0017160F",
                                  "0017170F","000F0000","00171503","02450000","02440089","02450014",
                                  "02440080" };

            return strArg;
        }

        /// <summary>
        /// Wraps two operands into 11 verbs, splicing them after "024400" at indexes 5 and 7. With
        /// 0B and 30, index 5 becomes 0244000B and index 7 becomes 02440030. Every caller in this
        /// class passes two-character strings, so each spliced verb stays eight characters like the
        /// fixed ones.
        /// </summary>
        private string[] GetI2CWriteVerbs(string[] sArg)
        {
            // An array with any count other than two yields null instead of a verb list; every
            // caller here builds a two-element array.
            if (sArg.Count() != 2)
                return null;
            
            else
            {                
                // A new array is built on each call, which ExecuteCommands relies on when it
                // rewrites elements in place.
                string[] strArg = {"00170500","02450016","02440004","02450015","000F0000",
                                    "024400"+sArg[0],"000F0000","024400"+sArg[1],
                                    "02450016","000F0000","02440002"};

                return strArg;
            }
        }
        #endregion
    }
}
