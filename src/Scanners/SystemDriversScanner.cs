/*
 * Finds values under the Drivers32 key whose string data names a file that Utils.FileExists does
 * not find, and adds each one as a SYSTEM registry problem whose action is to delete that value.
 * GetTotalItems counts the key's values for progress. Scan walks those values on the caller's
 * BackgroundWorker, checking for cancellation before each value and reporting progress after it
 * through the shared currentItem counter.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using PCSpeedUp.Misc;
using PCSpeedUp.Resources;

namespace PCSpeedUp.Scanners
{
	public class SystemDriversScanner : ScannerBase
	{
		private ObservableCollection<RegistryProblem> _collection = null;
		private BackgroundWorker _worker = null;
		private DoWorkEventArgs _dwea = null;

		private string keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Drivers32";

		public SystemDriversScanner(BackgroundWorker worker, DoWorkEventArgs dwea, ObservableCollection<RegistryProblem> collection)
			: base()
		{
			_worker = worker;
			_dwea = dwea;
			_collection = collection;
		}

		public int GetTotalItems()
		{
			return RegistryHelper.GetValueCount(keyName);
		}

		public void Scan(ref int currentItem, int totalItems)
		{
			try
			{
				// A cancel already set on the shared DoWorkEventArgs skips the whole scan.
				if (_dwea.Cancel)
				{
					return;
				}

				string[] valueNames = RegistryHelper.GetValueNames(keyName);

				foreach (string valueName in valueNames)
				{
					try
					{
						if (_worker.CancellationPending)
						{
							_dwea.Cancel = true;
							break;
						}

						object valueData = null;
						RegistryValueKind valueKind = RegistryValueKind.Unknown;
						if (RegistryHelper.GetValueAndKind(keyName, valueName,
							RegistryValueOptions.DoNotExpandEnvironmentNames, out valueData, out valueKind))
						{
							// A value whose data is not a string, such as a DWord, fails this
							// cast. The catch below logs it, and that entry is skipped.
							if (!String.IsNullOrEmpty((string)valueData))
							{
								if (!Utils.FileExists((string)valueData))
								{
									ProblemsHelper.AddRegistryProblem(_collection,
										"SYSTEM",
										Strings.InvalidFile,
										keyName,
										valueName,
										valueKind,
										null,
										valueData,
										RegistryProblem.ActionType.DeleteValue);
								}
							}
						}
					}
					catch (Exception ex)
					{
						Logger.Instance.LogException(ex);
					}
					finally
					{
						// Runs for skipped, failed and cancelling entries too, so each visited
						// value advances the count. Moving from 1 to 2 with totalItems 4 reports
						// 50.
						_worker.ReportProgress((++currentItem) * 100 / totalItems);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.LogAndReportException(ex);
			}
		}
	}
}
