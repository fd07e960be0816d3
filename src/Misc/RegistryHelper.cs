/*
 * Reads and writes registry keys and values named by full paths that begin with one of four root
 * names. Writes go to PCSpeedUpSvcProxy.Instance.Execute as an ordered argument array, and its
 * reply starts with an eight-byte result code where 0 means success. Reads go through
 * COMHelper.Registry and come back as CRLF-separated text that is parsed here. The RegistryProblem
 * overloads store the current data in OldValue before writing, and DeleteKey and
 * DeleteValue(problem) also store its kind. Most read helpers log failures and fall back to false,
 * zero, null or an empty array, whereas SetValue, CreateKey and DeleteKey throw.
 */
using System;
using System.Text;
using PCSpeedUp.Scanners;
using PCSpeedUp.Resources;

namespace PCSpeedUp.Misc
{
	public static class RegistryHelper
	{
		/// <summary>
		/// Splits at the first backslash and upper-cases only the root. For example,
		/// "hkey_current_user\Software\App" gives "HKEY_CURRENT_USER" and "Software\App". A null or
		/// empty name, one with no backslash, or a root outside the four accepted names leaves or
		/// makes the root invalid, so the method throws.
		/// </summary>
		public static void SplitKey(string keyName, out string baseKeyName, out string subKeyName)
		{
			baseKeyName = null;
			subKeyName = null;

			if (!String.IsNullOrEmpty(keyName))
			{
				int separator = keyName.IndexOf(@"\");

				if (separator > -1)
				{
					baseKeyName = keyName.Substring(0, separator).ToUpper();
					subKeyName = keyName.Substring(separator + 1);
				}
			}

			if (baseKeyName != "HKEY_CLASSES_ROOT" &&
				baseKeyName != "HKEY_CURRENT_USER" &&
				baseKeyName != "HKEY_LOCAL_MACHINE" &&
				baseKeyName != "HKEY_USERS")
			{
				throw new Exception(string.Format("RegistryHelper.SplitKey({0})",
					keyName));
			}
		}

		/// <summary>
		/// Also splits at the last backslash, so subKeyPath keeps its trailing backslash and
		/// subKeyName is the leaf. "HKEY_USERS\A\B\C" has separators at 10 and 14, which gives
		/// Substring(11, 4) = "A\B\" and "C". "HKEY_USERS\A" gives an empty path and "A".
		/// </summary>
		public static void SplitKey(string keyName, out string baseKeyName, out string subKeyPath, out string subKeyName)
		{
			baseKeyName = null;
			subKeyPath = null;
			subKeyName = null;

			if (!String.IsNullOrEmpty(keyName))
			{
				int separator = keyName.IndexOf(@"\");
				int lastSeparator = keyName.LastIndexOf(@"\");

				if (separator > -1 && lastSeparator > -1)
				{
					baseKeyName = keyName.Substring(0, separator).ToUpper();
					subKeyPath = keyName.Substring(separator + 1, (lastSeparator - separator));
					subKeyName = keyName.Substring(lastSeparator + 1);
				}
			}

			if (baseKeyName != "HKEY_CLASSES_ROOT" &&
				baseKeyName != "HKEY_CURRENT_USER" &&
				baseKeyName != "HKEY_LOCAL_MACHINE" &&
				baseKeyName != "HKEY_USERS")
			{
				throw new Exception(string.Format("RegistryHelper.SplitKey({0})",
					keyName));
			}
		}

		public static void SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind)
		{
			string baseKeyName;
			string subKeyName;

			SplitKey(keyName, out baseKeyName, out subKeyName);

			byte[] valueData = null;

			// Each kind is unboxed by an exact cast: a DWord needs a boxed Int32 and a QWord a
			// boxed Int64, and any other type throws InvalidCastException. A kind not listed
			// leaves valueData null, and the base64 conversion below then throws.
			switch (valueKind)
			{
				case RegistryValueKind.Unknown:
				case RegistryValueKind.Binary:
					valueData = (byte[])value;
					break;
				case RegistryValueKind.String:
				case RegistryValueKind.ExpandString:
				case RegistryValueKind.MultiString:
					// Produces the UTF-16 bytes of the string exactly as given, with no
					// terminating NUL added.
					valueData = Encoding.Unicode.GetBytes((string)value);
					break;
				case RegistryValueKind.DWord:
					valueData = BitConverter.GetBytes((Int32)value);
					break;
				case RegistryValueKind.QWord:
					valueData = BitConverter.GetBytes((Int64)value);
					break;
			}

			// These positions are the argument order the service expects for
			// "RegistryHelper.SetValue". The data goes across as base64 text, and a null value
			// name (the key's default value) as the empty name, since Execute takes no null.
			object[] input = new object[]
			{
				/*0*/ baseKeyName,
				/*1*/ subKeyName,
				/*2*/ valueName ?? "",
				/*3*/ (int)valueKind,
				/*4*/ Convert.ToBase64String(valueData)
			};

			byte[] output;

			if (!PCSpeedUpSvcProxy.Instance.Execute("RegistryHelper.SetValue",
				out output, input))
			{
				throw new Exception(string.Format("RegistryHelper.SetValue({0}, {1}, {2}, {3}): Execute() error",
					keyName, valueName, value, valueKind));
			}

			// Only the first eight bytes of the reply are read as the result code. Any nonzero
			// code is thrown with that code in the message.
			Int64 hr = BitConverter.ToInt64(output, 0);

			if (hr != 0)
			{
				throw new Exception(string.Format("RegistryHelper.SetValue({0}, {1}, {2}, {3}) returned: {4}",
					keyName, valueName, value, valueKind, hr));
			}
		}

		public static void CreateValue(RegistryProblem problem)
		{
			// No earlier data is recorded for a value being created.
			problem.OldValue = null;
			SetValue(problem.KeyName, problem.ValueName, problem.Value, problem.ValueKind);
		}

		public static void ChangeValue(RegistryProblem problem)
		{
			// The old value is read before it is overwritten, so the change can be undone. It is
			// read as written, with environment names left unexpanded, so the undo writes the same
			// text back.
			problem.OldValue = GetValue(problem.KeyName, problem.ValueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
			SetValue(problem.KeyName, problem.ValueName, problem.Value, problem.ValueKind);
		}

		/// <summary>
		/// Asks the service to create the leaf subKeyName under the root and subKeyPath. If the
		/// problem carries a Value, it is then written as the new key's unnamed value. A key name
		/// whose leaf is empty, such as "HKEY_USERS\A\", throws before anything is sent.
		/// </summary>
		public static void CreateKey(RegistryProblem problem)
		{
			string baseKeyName;
			string subKeyPath;
			string subKeyName;

			SplitKey(problem.KeyName, out baseKeyName, out subKeyPath, out subKeyName);

			if (!String.IsNullOrEmpty(subKeyName))
			{
				object[] input = new object[]
				{
					/*0*/ baseKeyName,
					/*1*/ subKeyPath,
					/*2*/ subKeyName
				};

				byte[] output;

				if (!PCSpeedUpSvcProxy.Instance.Execute("RegistryHelper.CreateKey",
					out output, input))
				{
					throw new Exception(string.Format("RegistryHelper.CreateKey({0}): Execute() error",
						problem.ToString()));
				}

				Int64 hr = BitConverter.ToInt64(output, 0);

				if (hr != 0)
				{
					throw new Exception(string.Format("RegistryHelper.CreateKey({0}) returned: {1}",
						problem.ToString(), hr));
				}

				if (problem.Value != null)
				{
					SetValue(problem.KeyName, null, problem.Value, problem.ValueKind);
				}
			}
			else
			{
				throw new Exception(string.Format("RegistryHelper.CreateKey({0})",
					problem.ToString()));
			}
		}

		public static void DeleteKey(RegistryProblem problem)
		{
			string baseKeyName;
			string subKeyPath;
			string subKeyName;

			SplitKey(problem.KeyName, out baseKeyName, out subKeyPath, out subKeyName);

			if (!String.IsNullOrEmpty(subKeyName))
			{
				object valueData = null;
				RegistryValueKind valueKind = RegistryValueKind.Unknown;
				// Reads only the key's unnamed value, unexpanded. If that read fails, OldValue and
				// ValueKind keep their earlier contents and the delete still goes ahead.
				if (GetValueAndKind(problem.KeyName, null, RegistryValueOptions.DoNotExpandEnvironmentNames,
					out valueData, out valueKind))
				{
					problem.OldValue = valueData;
					problem.ValueKind = valueKind;
				}

				object[] input = new object[]
				{
					/*0*/ baseKeyName,
					/*1*/ subKeyPath,
					/*2*/ subKeyName
				};

				byte[] output;

				if (!PCSpeedUpSvcProxy.Instance.Execute("RegistryHelper.DeleteKey",
					out output, input))
				{
					throw new Exception(string.Format("RegistryHelper.DeleteKey({0}): Execute() error",
						problem.ToString()));
				}

				Int64 hr = BitConverter.ToInt64(output, 0);

				if (hr != 0)
				{
					throw new Exception(string.Format("RegistryHelper.DeleteKey({0}) returned: {1}",
						problem.ToString(), hr));
				}
			}
			else
			{
				throw new Exception(string.Format("RegistryHelper.DeleteKey({0})",
					problem.ToString()));
			}
		}

		/// <summary>
		/// Expects the COM reply as exactly three CRLF-separated parts: status, kind and base64
		/// data, and only a status of "0" is decoded. For example, status 0, DWord kind and
		/// "AQAAAA==" give the Int32 1. Any other reply shape gives false. A bad root, bad base64
		/// or short data throws inside the try and is logged, giving false. An empty keyName throws
		/// to the caller instead.
		/// </summary>
		public static bool GetValueAndKind(string keyName, string valueName, RegistryValueOptions options,
			out object value, out RegistryValueKind valueKind)
		{
			value = null;
			valueKind = RegistryValueKind.Unknown;

			if (!String.IsNullOrEmpty(keyName))
			{
				try
				{
					string baseKeyName;
					string subKeyName;

					SplitKey(keyName, out baseKeyName, out subKeyName);

					string resp = COMHelper.Registry.GetValue(baseKeyName, subKeyName, valueName);

					if (!String.IsNullOrEmpty(resp))
					{
						string[] splitResp = resp.Split(new string[] { "\r\n" }, StringSplitOptions.None);

						if (splitResp.Length == 3)
						{
							if (splitResp[0] == "0")
							{
								valueKind = (RegistryValueKind)Enum.ToObject(typeof(RegistryValueKind), Convert.ToInt32(splitResp[1]));

								byte[] valueData = Convert.FromBase64String(splitResp[2]);
								if (valueData != null && valueData.Length >= 0)
								{
									switch (valueKind)
									{
										case RegistryValueKind.Unknown:
										case RegistryValueKind.Binary:
											value = valueData;
											break;
										case RegistryValueKind.String:
										case RegistryValueKind.MultiString:
											value = Encoding.Unicode.GetString(valueData, 0, valueData.Length);
											// Removes one trailing NUL only. A MultiString
											// therefore stays a single string, keeping its inner
											// separators and one NUL from its double terminator.
											if (((string)value).EndsWith("\0", StringComparison.Ordinal))
											{
												value = ((string)value).Substring(0, ((string)value).Length - 1);
											}
											break;
										case RegistryValueKind.ExpandString:
											value = Encoding.Unicode.GetString(valueData, 0, valueData.Length);
											if (((string)value).EndsWith("\0", StringComparison.Ordinal))
											{
												value = ((string)value).Substring(0, ((string)value).Length - 1);
											}
											// Expanded against the current process's environment
											// unless the caller passed
											// DoNotExpandEnvironmentNames.
											if (options != RegistryValueOptions.DoNotExpandEnvironmentNames)
											{
												value = Environment.ExpandEnvironmentVariables((string)value);
											}
											break;
										case RegistryValueKind.DWord:
											// Reads the first 4 or 8 bytes of the data. Shorter
											// data throws inside the try, so the call returns
											// false.
											value = BitConverter.ToInt32(valueData, 0);
											break;
										case RegistryValueKind.QWord:
											value = BitConverter.ToInt64(valueData, 0);
											break;
										// Other kinds still return true, with value left null.
										default:
											break;
									}

									return true;
								}
								else
								{
									throw new Exception(string.Format("RegistryHelper.GetValueNameAndKind({0}, {1}, {2})",
										keyName, valueName, options));
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.LogException(ex);
				}
			}
			else
			{
				throw new Exception(string.Format("RegistryHelper.GetValueNameAndKind({0}, {1}, {2})",
					keyName, valueName, options));
			}

			return false;
		}

		/// <summary>
		/// These wrappers return the fallback only when the read gives false. A successful read of
		/// an unlisted kind still returns null rather than defaultValue.
		/// </summary>
		public static object GetValue(string keyName, string valueName)
		{
			RegistryValueKind valueKind = RegistryValueKind.Unknown;
			object value;
			if (GetValueAndKind(keyName, valueName, RegistryValueOptions.None, out value, out valueKind))
			{
				return value;
			}
			return null;
		}

		public static object GetValue(string keyName, string valueName, object defaultValue)
		{
			RegistryValueKind valueKind = RegistryValueKind.Unknown;
			object value;
			if (GetValueAndKind(keyName, valueName, RegistryValueOptions.None, out value, out valueKind))
			{
				return value;
			}
			return defaultValue;
		}

		public static object GetValue(string keyName, string valueName, object defaultValue, RegistryValueOptions options)
		{
			RegistryValueKind valueKind = RegistryValueKind.Unknown;
			object value;
			if (GetValueAndKind(keyName, valueName, options, out value, out valueKind))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Unlike the GetValue forms, a failed read throws here instead of returning a fallback.
		/// </summary>
		public static RegistryValueKind GetValueKind(string keyName, string valueName)
		{
			RegistryValueKind valueKind = RegistryValueKind.Unknown;
			object value;
			if (GetValueAndKind(keyName, valueName, RegistryValueOptions.None, out value, out valueKind))
			{
				return valueKind;
			}
			throw new Exception(string.Format("RegistryHelper.GetValueKind({0}, {1})",
				keyName, valueName));
		}

		/// <summary>
		/// Returns true only for a zero result code. A nonzero code is logged as an error, and any
		/// exception, including a bad root or an Execute failure, is logged and reported; both give
		/// false. An empty keyName returns false without contacting the service.
		/// </summary>
		public static bool DeleteValue(string keyName, string valueName)
		{
			if (!String.IsNullOrEmpty(keyName))
			{
				try
				{
					string baseKeyName;
					string subKeyName;

					SplitKey(keyName, out baseKeyName, out subKeyName);

					object[] input = new object[]
					{
						/*0*/ baseKeyName,
						/*1*/ subKeyName,
						/*2*/ valueName
					};

					byte[] output;

					if (!PCSpeedUpSvcProxy.Instance.Execute("RegistryHelper.DeleteValue",
						out output, input))
					{
						throw new Exception(string.Format("RegistryHelper.DeleteValue({0}, {1}): Execute() error",
							keyName, valueName));
					}

					Int64 hr = BitConverter.ToInt64(output, 0);

					if (hr == 0)
					{
						return true;
					}
					else
					{
						Logger.Instance.LogMessage(string.Format("RegistryHelper.DeleteValue({0}, {1}) returned {2}",
							keyName, valueName, hr), Logger.MessageType.Error);
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.LogAndReportException(ex);
				}
			}

			return false;
		}

		/// <summary>
		/// The form SpeedTestControl calls, with false: a missing value is not thrown for, and
		/// DeleteValue above never throws.
		/// </summary>
		public static bool DeleteValue(string keyName, string valueName, bool throwOnMissingValue)
		{
			return DeleteValue(keyName, valueName);
		}

		/// <summary>
		/// Stores the current data and kind, unexpanded, before deleting, and turns a false delete
		/// into an exception. An empty KeyName does nothing.
		/// </summary>
		public static void DeleteValue(RegistryProblem problem)
		{
			if (!String.IsNullOrEmpty(problem.KeyName))
			{
				object valueData = null;
				RegistryValueKind valueKind = RegistryValueKind.Unknown;
				if (GetValueAndKind(problem.KeyName, problem.ValueName, RegistryValueOptions.DoNotExpandEnvironmentNames,
					out valueData, out valueKind))
				{
					problem.OldValue = valueData;
					problem.ValueKind = valueKind;
				}

				if (!DeleteValue(problem.KeyName, problem.ValueName))
				{
					throw new Exception(string.Format("RegistryHelper.DeleteValue({0})",
						problem.ToString()));
				}
			}
		}

		public static int GetSubKeyCount(string keyName)
		{
			int count = 0;

			if (!String.IsNullOrEmpty(keyName))
			{
				try
				{
					string baseKeyName;
					string subKeyName;

					SplitKey(keyName, out baseKeyName, out subKeyName);

					count = COMHelper.Registry.GetSubKeyCount(baseKeyName, subKeyName);

					// A negative count and any caught failure both become 0, so an empty key and a
					// failed read look the same to callers.
					if (count < 0)
					{
						count = 0;
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.LogException(ex);
				}
			}

			return count;
		}

		public static int GetValueCount(string keyName)
		{
			int count = 0;

			if (!String.IsNullOrEmpty(keyName))
			{
				try
				{
					string baseKeyName;
					string subKeyName;

					SplitKey(keyName, out baseKeyName, out subKeyName);

					count = COMHelper.Registry.GetValueCount(baseKeyName, subKeyName);

					// Same clamping as GetSubKeyCount.
					if (count < 0)
					{
						count = 0;
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.LogException(ex);
				}
			}

			return count;
		}

		public static string[] GetValueNames(string keyName)
		{
			if (!String.IsNullOrEmpty(keyName))
			{
				try
				{
					string baseKeyName;
					string subKeyName;

					SplitKey(keyName, out baseKeyName, out subKeyName);

					string resp = COMHelper.Registry.GetValueNames(baseKeyName, subKeyName);

					if (!String.IsNullOrEmpty(resp))
					{
						// Drops the final two characters, a closing line break, before splitting
						// with empty entries kept. A reply of "a\r\n\r\n" therefore yields "a" and
						// "", so an empty value name still appears.
						resp = resp.Substring(0, resp.Length - 2);

						return resp.Split(new string[] { "\r\n" }, StringSplitOptions.None);
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.LogException(ex);
				}
			}

			return new string[0];
		}

		public static string[] GetSubKeyNames(string keyName)
		{
			if (!String.IsNullOrEmpty(keyName))
			{
				try
				{
					string baseKeyName;
					string subKeyName;

					SplitKey(keyName, out baseKeyName, out subKeyName);

					string resp = COMHelper.Registry.GetSubKeyNames(baseKeyName, subKeyName);

					if (!String.IsNullOrEmpty(resp))
					{
						// Empty entries are removed here, so a trailing line break adds no subkey
						// name, whereas GetValueNames keeps empty entries.
						return resp.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.LogException(ex);
				}
			}

			return new string[0];
		}
	}
}
