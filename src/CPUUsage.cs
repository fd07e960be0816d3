/*
 * Samples CPU, RAM and network load once a second and publishes the results through
 * change-notifying properties for data binding. The constructor first records baseline system
 * times and the total RAM size, then starts a DispatcherTimer whose tick calls the three readers
 * in turn. The CPU and network readers work from differences against the previous sample kept in
 * fields, so each tick also moves those baselines forward. Errors from each reader are logged only
 * once, tracked by a separate bit per source in App.CPUUsageStatus.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using PCSpeedUp.Misc;

namespace PCSpeedUp
{
    public class CPUUsage : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// These public backing fields can be written directly, which skips the PropertyChanged
        /// notification the properties raise.
        /// </summary>
        public float _CPUPercent;
        public float _RAMPercent;
        public double _NetworkMbytes;

        private DispatcherTimer timer;

        /// <summary>
        /// Previous cumulative idle, kernel and user times, used as the baseline for the next CPU
        /// delta; all zero if InitCPUUsage failed.
        /// </summary>
        private TimeSpan lastIdleTime;
        private TimeSpan lastKernelTime;
        private TimeSpan lastUserTime;

        /// <summary>
        /// Total physical RAM in bytes, read once at construction; it stays 0 if that read fails,
        /// which turns off RAM sampling.
        /// </summary>
        ulong RAMSize;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public float CPUPercent
        {
            get
            {
                return _CPUPercent;
            }
            set
            {
                _CPUPercent = value;
                NotifyPropertyChanged("CPUPercent");
            }
        }

        public float RAMPercent
        {
            get
            {
                return _RAMPercent;
            }
            set
            {
                // A repeated reading is stored 0.01 higher, so the stored value alternates:
                // readings of 42, 42, 42 store 42, 42.01, 42.
                if (_RAMPercent == value)
                {
                    _RAMPercent = value + 0.01f;
                }
                else
                {
                    _RAMPercent = value;
                }
                NotifyPropertyChanged("RAMPercent");
            }
        }

        public double NetworkMbytes
        {
            get
            {
                return _NetworkMbytes;
            }
            set
            {
                _NetworkMbytes = value;
                NotifyPropertyChanged("NetworkMbytes");
            }
        }

        #endregion

        # region non Properties

        /// <summary>
        /// Double.MaxValue marks that no network sample has been taken yet, so the first reading
        /// becomes the baseline instead of producing a huge difference.
        /// </summary>
        private double lastNetworkUsage = Double.MaxValue;

        #endregion

        #region Constructors

        public CPUUsage()
        {
            // Baselines are taken before the timer starts so that the first tick already has
            // something to subtract from.
            InitCPUUsage();
            InitRAMUsage();

            timer = new DispatcherTimer();
            // Ticks run on the dispatcher thread, so the property setters and their notifications
            // happen on the UI thread.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
        }

        #endregion

        #region Other Methods

        public void Closing()
        {
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                CPUPercent = GetCurrentCPUActivity();
                RAMPercent = GetCurrentRAMActivity();
                NetworkMbytes = GetCurrentNetworkActivity();
            }
            catch (Exception exception)
            {
                // A reader that throws past its own handler stops the remaining readers for this
                // tick only.
                Logger.Instance.LogException(exception);
            }
        }

        public static void GetSystemTimes(out TimeSpan idleTime, out TimeSpan kernelTime, out TimeSpan userTime)
        {
            long tmpIdleTime, tmpKernelTime, tmpUserTime;
            Utils.GetSystemTimes(out tmpIdleTime, out tmpKernelTime, out tmpUserTime);

            // The raw values are taken as TimeSpan ticks of 100 nanoseconds each.
            idleTime = new TimeSpan(tmpIdleTime);
            kernelTime = new TimeSpan(tmpKernelTime);
            userTime = new TimeSpan(tmpUserTime);
        }

        // Initializes the CPU Usage
        private void InitCPUUsage()
        {
            try
            {
                GetSystemTimes(out lastIdleTime, out lastKernelTime, out lastUserTime);
            }
            catch (Exception exception)
            {
                Logger.Instance.LogAndReportException(exception);
            }
        }

        // Initializes the RAM Usage
        private void InitRAMUsage()
        {
            try
            {
                ulong TotalRAM, AvailRAM;
                if (Utils.GlobalMemoryStatusEx(out TotalRAM, out AvailRAM))
                {
                    RAMSize = TotalRAM; // RAM size in bytes
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.LogAndReportException(exception);
            }
        }

        // Handles the event triggered to Notify the monitored properties
        protected void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        // Called to get the CPU Usage
        public float GetCurrentCPUActivity()
        {
            // If every baseline is zero, no sample is taken and the baselines never move, so this
            // keeps returning 0.
            if (lastIdleTime != TimeSpan.Zero || lastKernelTime != TimeSpan.Zero || lastUserTime != TimeSpan.Zero) // there should be something to process
            {
                try
                {
                    TimeSpan idleTime, kernelTime, userTime;
                    GetSystemTimes(out idleTime, out kernelTime, out userTime);

                    TimeSpan deltaIdleTime = idleTime - lastIdleTime;
                    TimeSpan deltaKernelTime = kernelTime - lastKernelTime;
                    TimeSpan deltaUserTime = userTime - lastUserTime;

                    lastIdleTime = idleTime;
                    lastKernelTime = kernelTime;
                    lastUserTime = userTime;

                    // Busy time is kernel plus user minus idle, because kernel time here includes
                    // idle time: kernel 600, user 400, idle 250 ticks give (1000 - 250) * 100 /
                    // 1000 = 75.
                    TimeSpan total = deltaKernelTime + deltaUserTime;
                    if (total.Ticks != 0)
                    {
                        // The cast to int drops the fraction before the value is returned as a
                        // float.
                        return (int)(((total - deltaIdleTime).Ticks * 100) / total.Ticks);
                    }
                    else // total == 0
                    {
                        return 0;
                    }
                }
                catch (Exception exception)
                {
                    // Bit 0x01 of the shared status is set after the first CPU error, so later CPU
                    // errors are swallowed without logging.
                    if ((App.CPUUsageStatus & 0x01) != 0x01)
                    {
                        Logger.Instance.LogException(exception);
                        App.CPUUsageStatus |= 0x01;
                    }
                }
            }

            return 0;
        }

        // Called to get the RAM Usage
        private float GetCurrentRAMActivity()
        {
            if (RAMSize > 0)
            {
                try
                {
                    ulong TotalRAM, AvailRAM;

                    if (Utils.GlobalMemoryStatusEx(out TotalRAM, out AvailRAM))
                    {
                        // The arithmetic is integer on ulong, so the percentage is truncated:
                        // RAMSize 16000 and 4100 available give 11900 * 100 / 16000 = 74. The
                        // total from this call is not used; the size read at construction is.
                        return (float)((RAMSize - AvailRAM) * 100 / RAMSize);
                    }
                }
                catch (Exception exception)
                {
                    // Bit 0x02 limits RAM error logging to the first occurrence.
                    if ((App.CPUUsageStatus & 0x02) != 0x02)
                    {
                        Logger.Instance.LogException(exception);
                        App.CPUUsageStatus |= 0x02;
                    }
                }
            }

            return 0;
        }

        // Called to get the Network Download Usage
        private double GetCurrentNetworkActivity()
        {
            double tmpNetworkUsage = lastNetworkUsage;
            ulong tmpNetworkUsage0;
            try
            {
                tmpNetworkUsage0 = 0;
                // A failed or throwing read keeps the last sample, so that tick reads 0 and the
                // next one is measured from it.
                if (Utils.GetNetworkUsage(out tmpNetworkUsage0))
                {
                    tmpNetworkUsage = tmpNetworkUsage0;
                }
            }
            catch (Exception exception)
            {
                // Bit 0x04 limits network error logging to the first occurrence.
                if ((App.CPUUsageStatus & 0x04) != 0x04)
                {
                    Logger.Instance.LogException(exception);
                    App.CPUUsageStatus |= 0x04;
                }
            }

            double CurrNetworkUsage;

            if (lastNetworkUsage == Double.MaxValue)
            {
                lastNetworkUsage = tmpNetworkUsage;
                CurrNetworkUsage = 0;
            }
            else
            {
                // Calc the Mbits Usage for the last second
                CurrNetworkUsage = (tmpNetworkUsage - lastNetworkUsage) * 8 / (1024 * 1024);
                lastNetworkUsage = tmpNetworkUsage;
            }

            // Results are capped at 100; smaller values, including negative ones, pass through
            // unchanged.
            if (CurrNetworkUsage > 100)
            {
                return 100;
            }

            return CurrNetworkUsage;
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        #endregion
    }
}
