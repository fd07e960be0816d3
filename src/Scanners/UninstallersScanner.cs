using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp.Scanners
{
    public class UninstallersScanner : ScannerBase
    {
        private ObservableCollection<RegistryProblem> _collection;

        private BackgroundWorker _worker;

        private DoWorkEventArgs _dwea;

        public UninstallersScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
        {
            _worker = worker;
            _dwea = dwea;
            _collection = collection;
        }

        public int GetTotalItems()
        {
            var total = 0;           
            return total;
        }

        public void Scan(ref int currentItem, int totalItems)
        {
            try
            {
                if (_dwea.Cancel)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }
    }
}
