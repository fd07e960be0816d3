/*
 * Keeps the program's local SQLite data behind one static connection: scans, boot timings,
 * registry problems and restoration points, settings, speed tests, drives and toolbars. All SQL
 * runs through ExecuteNonQuery, ExecuteScalar or ExecuteReader. These merge named parameters into
 * the text with Utils.ParseSqlCommand and catch and log every exception they meet, so callers get
 * null, -1 or an empty result instead of an error. The Get…ID methods look a row up by its values,
 * insert it when the lookup yields null, and return its rowid. The static constructor builds the
 * schema through CreateDB when no Settings table exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Globalization;
using PCSpeedUp.Misc;
using PCSpeedUp.Scanners;
using PCSpeedUp.LogStartupApplicationsServices;
using System.Collections.ObjectModel;

namespace PCSpeedUp.Database
{
    /// <summary>
    /// Every member is static and goes through the single db connection, so all callers in the
    /// program share one database state.
    /// </summary>
    public class DB
    {
        #region Variables

        /// <summary>
        /// The one connection every method uses, set once in the static constructor.
        /// ExecuteNonQuery and ExecuteReader do nothing while it is null.
        /// </summary>
        private static Community.CsharpSqlite.SQLiteDatabase db;

        #endregion
        #region Plain Functions

        /// <summary>
        /// Runs once, before the first use of any DB member. A database counts as new when
        /// sqlite_master lists no table named Settings, and then every table is created and seeded.
        /// A failed count query returns null, which is not "0", so in that case CreateDB is not
        /// called.
        /// </summary>
        static DB()
        {
            db = new Community.CsharpSqlite.SQLiteDatabase();

            // Check if the database was created
            string result = DB.ExecuteScalar("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='Settings';");

            if (result == "0")
            {
                Logger.Instance.LogMessage("The database has no Settings table. Re-creating the tables.", Logger.MessageType.Warning);
                DB.CreateDB();
            }
        }

        /// <summary>
        /// Shorthand for statements without parameters, such as the fixed CREATE and DELETE texts
        /// in CreateDB.
        /// </summary>
        public static void ExecuteNonQuery(string commandText, bool reportException)
        {
            DB.ExecuteNonQuery(commandText, null, reportException);
        }

        public static void ExecuteNonQuery(string commandText, SQLiteParameter[] parameters, bool reportException)
        {
            if (db != null)
            {
                try
                {
                    if (parameters != null)
                    {
                        commandText = Utils.ParseSqlCommand(commandText, parameters);
                    }

                    db.ExecuteNonQuery(commandText);
                }
                catch (Exception ex)
                {
                    if (reportException)
                    {
                        Logger.Instance.LogAndReportException(ex);
                    }
                    else
                    {
                        Logger.Instance.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Every overload ends in the four-argument form. Those without a reportException argument
        /// report their failures.
        /// </summary>
        public static string ExecuteScalar(string commandText, bool reportException)
        {
            return DB.ExecuteScalar(commandText, null, reportException);
        }

        public static string ExecuteScalar(string commandText)
        {
            return DB.ExecuteScalar(commandText, null, true);
        }

        public static string ExecuteScalar(string commandText, SQLiteParameter[] parameters)
        {
            return DB.ExecuteScalar(commandText, parameters, true);
        }

        /// <summary>
        /// Returns the first value of the result as text, or null. Null covers both an empty result
        /// and a failed statement, because a caught exception falls through to the final return.
        /// The Get…ID methods rely on this and try an insert whenever the lookup gives null.
        /// Several statements may share one text, as in "INSERT …; SELECT last_insert_rowid();",
        /// and callers read the new row's ID from the value returned.
        /// </summary>
        public static string ExecuteScalar(string commandText, SQLiteParameter[] parameters, bool reportException)
        {
            try
            {
                if (parameters != null)
                {
                    commandText = Utils.ParseSqlCommand(commandText, parameters);
                }

                return db.ExecuteScalar(commandText);
            }
            catch (Exception ex)
            {
                if (reportException)
                {
                    Logger.Instance.LogAndReportException(ex);
                }
                else
                {
                    Logger.Instance.LogException(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the whole result set and calls action once per row with a dictionary from column
        /// name to text. The readers below treat a null string as SQL NULL. Parameters are not
        /// merged here, so callers pass text already built with Utils.ParseSqlCommand. An exception
        /// from the query or from action ends the loop and is always reported, and the rows handled
        /// before it stay in the caller's list.
        /// </summary>
        public static void ExecuteReader(string commandText, Action<Dictionary<string, string>> action)
        {
            if (db == null)
            {
                return;
            }

            try
            {
                Community.CsharpSqlite.SQLiteResultSet reader = db.ExecuteReader(commandText);

                for (int i = 0; i < reader.RowCount; i++)
                {
                    Dictionary<string, string> row = reader.GetRow(i);
                    action(row);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Opens a scan row. Start takes the column default CURRENT_TIMESTAMP, End stays NULL until
        /// ScanEnded, and Status starts at 0. The insert and last_insert_rowid() share one text, so
        /// the ID returned is this insert's. -1 comes back when nothing is returned, and ScanEnded
        /// treats that value as no scan.
        /// </summary>
        public static long ScanStarted()
        {
            string resultID = DB.ExecuteScalar("INSERT INTO Scans(End, Status) VALUES(NULL, 0); SELECT last_insert_rowid();");

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            return -1;
        }

        /// <summary>
        /// Closes a scan: End gets the current time and status is added to the stored Status
        /// instead of replacing it. A row at 0 ended with 2 holds 2, and ending it again with 3
        /// gives 5. A scanID of -1, as a failed ScanStarted returns, is skipped. Both values are
        /// numbers written straight into the text.
        /// </summary>
        public static void ScanEnded(long scanID, int status)
        {
            if (scanID != -1)
            {
                DB.ExecuteNonQuery("UPDATE Scans SET End=CURRENT_TIMESTAMP, Status=Status+" + status + " WHERE ID=" + scanID + ";", true);
            }
        }

        /// <summary>
        /// Returns the Path of every StartupLocations row, or only those of one Type when type is
        /// given. The CreateDB seed uses 1 for registry keys and 2 for Start menu folders. A failed
        /// read returns the paths gathered so far, which may be none.
        /// </summary>
        public static string[] GetStartupLocations(int? type)
        {
            var resultList = new List<string>();

            DB.ExecuteReader("SELECT * FROM StartupLocations" + (type == null ? "" : " WHERE Type=" + type),
                (row) =>
                {
                    resultList.Add(row["Path"]);
                });

            return resultList.ToArray();

        }

        // Scan helper methods

        public static long GetApplicationID(ApplicationDetails ad)
        {
            // Retrieving Application ID
            SQLiteParameter[] applicationParameters = new SQLiteParameter[] {
                            new SQLiteParameter("@CompanyName", ad.CompanyName), 
                            new SQLiteParameter("@ProductName", ad.ProductName),
                            new SQLiteParameter("@ProductVersion", ad.ProductVersion),
                            new SQLiteParameter("@FileLength", ad.FileLength),
                            new SQLiteParameter("@FileHash", ad.FileHash),
                            new SQLiteParameter("@FileVersion", ad.FileVersion),
                            new SQLiteParameter("@FileDescription", ad.FileDescription),
                            new SQLiteParameter("@Language", ad.Language)
                        };

            // An application is identified by FileLength plus FileHash only. The other six
            // parameters are not used by this lookup and serve the insert below. So two files with
            // equal length and hash but different version details share one row, which keeps the
            // details of the first one stored.
            string resultID = DB.ExecuteScalar("SELECT ID FROM Applications WHERE FileLength=@FileLength AND FileHash=@FileHash;", applicationParameters);

            // If the application doesn't exist in the database, insert it.
            if (resultID == null)
            {
                // Reached when the lookup found no row or failed. The same parameter array fills
                // the insert, and the trailing SELECT returns the new ID.
                resultID = DB.ExecuteScalar("INSERT INTO Applications(CompanyName, ProductName, ProductVersion, FileLength, FileHash, FileVersion, FileDescription, Language) VALUES(@CompanyName, @ProductName, @ProductVersion, @FileLength, @FileHash, @FileVersion, @FileDescription, @Language); SELECT last_insert_rowid();", applicationParameters, true);
            }

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            // -1 means neither the lookup nor the insert gave an ID. The Save methods below refuse
            // details whose ID is -1.
            return -1;
        }

        /// <summary>
        /// Finds or adds the Locations row for a path and its type, with the enum stored as its
        /// number. Path is UNIQUE in Locations. When the same path is already stored under another
        /// Type, the lookup misses, the insert fails on the constraint, the failure is reported,
        /// and -1 is returned.
        /// </summary>
        public static long GetLocationID(LocationDetails ld)
        {
            // Retrieving Location ID
            SQLiteParameter[] locationParameters = new SQLiteParameter[] 
                        {
                            new SQLiteParameter("@Path", ld.Path), 
                            new SQLiteParameter("@Type", (int)ld.Type) 
                        };

            string resultID = DB.ExecuteScalar("SELECT ID FROM Locations WHERE Path=@Path AND Type=@Type;", locationParameters);

            // If the location doesn't exist in the database, insert it.
            if (resultID == null)
            {
                resultID = DB.ExecuteScalar("INSERT INTO Locations(Path, Type) VALUES(@Path, @Type); SELECT last_insert_rowid();", locationParameters, true);
            }

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            return -1;
        }

        /// <summary>
        /// Finds or adds a Startups row matched on name, data and type together. A new row leaves
        /// Action NULL, which GetBootApplicationsSummary shows as Running.
        /// </summary>
        public static long GetStartupID(StartupDetails sd)
        {
            // Retrieving Startup ID
            SQLiteParameter[] startupParameters = new SQLiteParameter[] 
                        {
                            new SQLiteParameter("@ValueName", sd.ValueName), 
                            new SQLiteParameter("@ValueData", sd.ValueData),
                            new SQLiteParameter("@ValueType", sd.ValueType)
                        };

            string resultID = DB.ExecuteScalar("SELECT ID FROM Startups WHERE ValueName=@ValueName AND ValueData=@ValueData AND ValueType=@ValueType;", startupParameters);

            // If the startup doesn't exist in the database, insert it.
            if (resultID == null)
            {
                resultID = DB.ExecuteScalar("INSERT INTO Startups(ValueName, ValueData, ValueType) VALUES(@ValueName, @ValueData, @ValueType); SELECT last_insert_rowid();", startupParameters, true);
            }

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            return -1;
        }

        /// <summary>
        /// Sets the action of one startup row by ID. -1 is returned only for the -1 ID that a
        /// failed GetStartupID gives. Otherwise 1 is returned once the update is issued, even if it
        /// matched no row or failed and was reported inside ExecuteNonQuery.
        /// </summary>
        public static int UpdateStartupAction(long startupID, BootApplicationSummary.ActionType action)
        {
            if (startupID == -1)
            {
                return -1;
            }

            SQLiteParameter[] startupParameters = new SQLiteParameter[] 
                        {
                            new SQLiteParameter("@ID", startupID), 
                            new SQLiteParameter("@Action", (int)action)
                        };

            DB.ExecuteNonQuery("UPDATE Startups SET Action=@Action WHERE ID=@ID;", startupParameters, true);

            return 1;
        }

        /// <summary>
        /// Stores the startup wizard's answer for the startup entries named by the question:
        /// needed keeps them running, not needed pauses them and unknown delays them. A skipped
        /// question changes nothing.
        /// </summary>
        public static void UpdateStartupAction(string question, Answer answer)
        {
            BootApplicationSummary.ActionType action;

            // The chosen enum member is written as its number, the same form
            // UpdateStartupAction(long, …) stores.
            switch (answer)
            {
                case Answer.TRUE:
                    action = BootApplicationSummary.ActionType.Running;
                    break;
                case Answer.FALSE:
                    action = BootApplicationSummary.ActionType.Paused;
                    break;
                case Answer.NONE:
                    action = BootApplicationSummary.ActionType.Delayed;
                    break;
                default:
                    return;
            }

            SQLiteParameter[] startupParameters = new SQLiteParameter[] 
                        {
                            new SQLiteParameter("@ValueName", question), 
                            new SQLiteParameter("@Action", (int)action)
                        };

            // Every Startups row whose ValueName equals the question text gets the action, so one
            // answer can change several rows. A question matching no ValueName changes nothing.
            DB.ExecuteNonQuery("UPDATE Startups SET Action=@Action WHERE ValueName=@ValueName;", startupParameters, true);
        }

        /// <summary>
        /// A service counts as the same only when subkey, image path, type and start mode all
        /// match. A start mode changed from 2 to 4 therefore yields a new row and a new ID, and
        /// older scans keep pointing at the old row.
        /// </summary>
        public static long GetServiceID(ServiceDetails sd)
        {
            // Retrieving Service ID
            SQLiteParameter[] serviceParameters = new SQLiteParameter[] 
                        {
                            new SQLiteParameter("@SubKeyName", sd.SubKeyName), 
                            new SQLiteParameter("@ImagePath", sd.ImagePath),
                            new SQLiteParameter("@Type", sd.Type),
                            new SQLiteParameter("@Start", sd.Start)
                        };

            string resultID = DB.ExecuteScalar("SELECT ID FROM Services WHERE SubKeyName=@SubKeyName AND ImagePath=@ImagePath AND Type=@Type AND Start=@Start;", serviceParameters);

            // If the service doesn't exist in the database, insert it.
            if (resultID == null)
            {
                resultID = DB.ExecuteScalar("INSERT INTO Services(SubKeyName, ImagePath, Type, Start) VALUES(@SubKeyName, @ImagePath, @Type, @Start); SELECT last_insert_rowid();", serviceParameters, true);
            }

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            return -1;
        }

        /// <summary>
        /// Finds or adds the SentApplications row for an application with this command line and
        /// service flag. IsService is written as 1 or 0. New rows start with Status 0.
        /// UpdateSentApplications later turns every 0 into 1, and GetSentApplications can filter on
        /// either value.
        /// </summary>
        public static long GetSentApplicationID(long IDApplication, string commandLine, bool isService)
        {
            // Retrieving Sent Application ID
            SQLiteParameter[] parameters = new SQLiteParameter[] 
                        {
                            new SQLiteParameter("@IDApplication", IDApplication), 
                            new SQLiteParameter("@CommandLine", commandLine),
                            new SQLiteParameter("@IsService", isService ? 1 : 0)
                        };

            string resultID = DB.ExecuteScalar("SELECT ID FROM SentApplications WHERE IDApplication=@IDApplication AND CommandLine=@CommandLine AND IsService=@IsService;", parameters);

            // If the sent application doesn't exist in the database, insert it.
            if (resultID == null)
            {
                resultID = DB.ExecuteScalar("INSERT INTO SentApplications(IDApplication, CommandLine, IsService, Status) VALUES(@IDApplication, @CommandLine, @IsService, 0); SELECT last_insert_rowid();", parameters, true);
            }

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            return -1;
        }

        /// <summary>
        /// Stores each result's DefaultAction on every Applications row with the same FileHash,
        /// skipping null results and those with DefaultAction -1. A null array throws at
        /// results.Length before anything is written. After the loop every SentApplications row at
        /// Status 0 becomes 1, including rows whose hash had no result in the array.
        /// </summary>
        public static void UpdateSentApplications(StartupAppResult[] results)
        {
            for (int i = 0; i < results.Length; i++)
            {
                if (results[i] != null && results[i].DefaultAction != -1)
                {
                    // ExecuteNonQuery already catches its own failures. This catch covers reading
                    // the result and building the parameters, so one bad result is logged without
                    // a report and the loop goes on.
                    try
                    {
                        SQLiteParameter[] startupAppParameters = new SQLiteParameter[] 
                        {
                            new SQLiteParameter("@FileHash", results[i].FileHash), 
                            new SQLiteParameter("@DefaultAction", results[i].DefaultAction)
                        };

                        DB.ExecuteNonQuery("UPDATE Applications SET DefaultAction=@DefaultAction WHERE FileHash=@FileHash;", startupAppParameters, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.LogException(ex);
                    }
                }
            }

            // Mark these applications as received
            DB.ExecuteNonQuery("UPDATE SentApplications SET Status=1 WHERE Status=0;", true);

            return;
        }

        /// <summary>
        /// Joins each SentApplications row to its Applications row, one StartupApp per sent row, so
        /// an application sent with two command lines appears twice. With status null every row is
        /// read, otherwise only rows with that Status: 0 before UpdateSentApplications marks them,
        /// 1 after.
        /// </summary>
        public static StartupApp[] GetSentApplications(int? status)
        {
            var resultList = new List<StartupApp>();

            DB.ExecuteReader("SELECT CommandLine, CompanyName, FileDescription, FileHash, FileLength, FileVersion, IsService, Language, ProductName, ProductVersion FROM SentApplications sa, Applications a WHERE (a.ID = sa.IDApplication)" + (status == null ? "" : " AND (sa.Status=" + status + ")"),
                (row) =>
                {
                    StartupApp sa = new StartupApp();

                    sa.commandLine = row["CommandLine"] == null ? "" : row["CommandLine"];
                    sa.companyName = row["CompanyName"] == null ? "" : row["CompanyName"];
                    sa.fileDescription = row["FileDescription"] == null ? "" : row["FileDescription"];
                    sa.fileHash = row["FileHash"] == null ? "" : row["FileHash"];
                    // FileLength goes through Convert.ToInt32, so a length above int.MaxValue
                    // (about 2 GB) throws inside the row action. ExecuteReader then stops and
                    // reports, and only the rows before it are returned.
                    sa.fileLength = Convert.ToInt32(row["FileLength"]);
                    sa.fileVersion = row["FileVersion"] == null ? "" : row["FileVersion"];
                    // The tables in CreateDB keep no install path, so this is always empty.
                    sa.installPath = "";
                    // IsService was written as 1 or 0, and any text other than "1" reads as false.
                    sa.isService = row["IsService"] == "1";
                    sa.language = row["Language"] == null ? "" : row["Language"];
                    sa.productName = row["ProductName"] == null ? "" : row["ProductName"];
                    sa.productVersion = row["ProductVersion"] == null ? "" : row["ProductVersion"];

                    resultList.Add(sa);
                });

            return resultList.ToArray();
        }

        /// <summary>
        /// Turns the user's selection of startup problems into actions per application hash: 1 for
        /// a selected item, 0 otherwise. Each item is matched within the scans that have the latest
        /// Start. Items with no match there are skipped, so the array can be shorter than the
        /// collection. A null collection throws at Count.
        /// </summary>
        public static StartupAppAction[] GetStartupActions(ObservableCollection<RegistryProblem> collection)
        {
            var resultList = new List<StartupAppAction>(collection.Count);
            
            foreach (var item in collection)
            {
                try
                {
                    SQLiteParameter[] parameters = new SQLiteParameter[] 
                        {
                            new SQLiteParameter("@Path", item.KeyName), 
                            new SQLiteParameter("@Data", item.OldValue)
                        };

                    // KeyName is lower-cased in SQL and compared with Locations.Path using plain
                    // equality, so only paths stored in lower case can match. OldValue is compared
                    // with Startups.ValueData. The joins then lead through the scan link to the
                    // application's hash.
                    var fileHash = DB.ExecuteScalar("SELECT a.FileHash FROM applications a, locations l, scanstartupapplications ssua, startups su, scans s WHERE(l.Path = lower(@Path)) AND (su.ValueData = @Data) AND (ssua.IDLocation = l.ID) AND (ssua.IDStartup = su.ID) AND (ssua.IDApplication = a.ID) AND (ssua.IDScan = s.ID) AND (s.Start = (SELECT MAX(Start) FROM scans))", parameters);

                    if (fileHash != null)
                    {
                        StartupAppAction item2 = new StartupAppAction();

                        item2.fileHash = fileHash;
                        item2.action = (sbyte)(item.IsSelected ? 1 : 0);
                        resultList.Add(item2);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogException(ex);
                }

            }

            return resultList.ToArray();
        }

        /// <summary>
        /// Links one startup finding to a scan. Location and startup details must exist and have
        /// real IDs. The application may be missing and is then stored as NULL, but when present it
        /// needs an ID too, or -1 comes back with nothing written. All values are numbers written
        /// into the text directly, and scanID is written as given, -1 included.
        /// </summary>
        public static long SaveScanStartupApplication(long scanID, StartupApplication sa)
        {
            if (sa == null || sa.LocationDetails == null || sa.StartupDetails == null || sa.LocationDetails.ID == -1 || sa.StartupDetails.ID == -1 || (sa.ApplicationDetails != null && sa.ApplicationDetails.ID == -1))
            {
                return -1;
            }

            // The link table's key covers all four columns, so storing the same link with the same
            // application twice in one scan fails, is reported, and returns -1.
            string resultID = DB.ExecuteScalar("INSERT INTO ScanStartupApplications(IDScan, IDLocation, IDStartup, IDApplication) VALUES(" + scanID + ", " + sa.LocationDetails.ID + ", " + sa.StartupDetails.ID + ", " + (sa.ApplicationDetails == null ? "NULL" : sa.ApplicationDetails.ID.ToString()) + "); SELECT last_insert_rowid();", true);

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            return -1;
        }

        /// <summary>
        /// Follows the rules of SaveScanStartupApplication, with a service in place of the location
        /// and startup entry.
        /// </summary>
        public static long SaveScanServiceApplication(long scanID, ServiceApplication sa)
        {
            if (sa == null || sa.ServiceDetails == null || sa.ServiceDetails.ID == -1 || (sa.ApplicationDetails != null && sa.ApplicationDetails.ID == -1))
            {
                return -1;
            }

            string resultID = DB.ExecuteScalar("INSERT INTO ScanServiceApplications(IDScan, IDService, IDApplication) VALUES(" + scanID + ", " + sa.ServiceDetails.ID + ", " + (sa.ApplicationDetails == null ? "NULL" : sa.ApplicationDetails.ID.ToString()) + "); SELECT last_insert_rowid();");

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            return -1;
        }

        // Settings
        public static string GetSettingValue(string name)
        {
            // Returns the stored text for a name, or null when the name is null or empty (no query
            // is made), when no row has that name, or when the query failed.
            string result = null;

            if (!string.IsNullOrEmpty(name))
            {
                SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@Name", name)};
                string value = DB.ExecuteScalar("SELECT Value FROM Settings WHERE Name=@Name;", parameters);

                if (value != null)
                {
                    result = value;
                }
            }

            return result;
        }

        /// <summary>
        /// Deleting a name that is not stored changes nothing. Either way, a later GetSettingValue
        /// returns null.
        /// </summary>
        public static void DeleteSettingValue(string name)
        {
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@Name", name) };
            DB.ExecuteNonQuery("DELETE FROM Settings WHERE Name=@Name;", parameters, true);
        }

        /// <summary>
        /// Reads a value written by SetSettingValue(string, DateTime). A missing or empty value
        /// gives DateTime.MinValue without a report. Text that does not parse with the invariant
        /// culture is reported with the setting's name and also gives MinValue, so callers cannot
        /// tell the two apart.
        /// </summary>
        public static DateTime GetSettingValueAsDateTime(string name)
        {
            string value;

            try
            {
                value = GetSettingValue(name);

                if (string.IsNullOrEmpty(value))
                {
                    return DateTime.MinValue;
                }

                return DateTime.Parse(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                sb.AppendFormat("Error GetSettingValueAsDateTime, name=[{0}]; ", name);

                Logger.Instance.LogAndReportException(sb.ToString(), ex);
            }

            return DateTime.MinValue;
        }

        public static void SetSettingValue(string name, string value)
        {
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@Name", name), 
                                                                new SQLiteParameter("@Value", value) };
            if (DB.ExecuteScalar("SELECT ID FROM Settings WHERE Name=@Name;", parameters) == null)
            {
                DB.ExecuteNonQuery("INSERT INTO Settings(Name, Value) VALUES(@Name, @Value);", parameters, true);
            }
            else
            {
                DB.ExecuteNonQuery("UPDATE Settings SET Value=@Value WHERE Name=@Name;", parameters, true);
            }
        }

        public static void SetSettingValue(string name, DateTime value)
        {
            // Uses the invariant culture's general format, which has whole seconds.
            // GetSettingValueAsDateTime parses this form back, and fractions of a second are lost.
            DB.SetSettingValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        // RegistryProblems
        /// <summary>
        /// Adds problem with specified category.
        /// </summary>
        /// <param name="category">RegistryProblems category.</param>
        /// <param name="registryProblem">RegistryProblems problem.</param>
        public static void AddRegistryProblem(string category, RegistryProblem registryProblem)
        {
            // A null or empty category, or a null problem, stores nothing.
            if (string.IsNullOrEmpty(category) || registryProblem == null)
            {
                return;
            }

            // ValueKind and Action are stored by enum name, which LoadRegistryProblems parses back
            // ignoring case. Inserted takes App.lastActionStart, not the current time, so every
            // problem added during one action carries the same stamp. LoadRestorationPoints lists
            // that shared stamp and GetFixesDetails groups by it.
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@Category", category), 
                                                                new SQLiteParameter("@KeyName", registryProblem.KeyName), 
                                                                new SQLiteParameter("@ValueName", registryProblem.ValueName), 
                                                                new SQLiteParameter("@ValueKind", registryProblem.ValueKind.ToString()),
                                                                new SQLiteParameter("@Value", registryProblem.Value),
                                                                new SQLiteParameter("@OldValue", registryProblem.OldValue),
                                                                new SQLiteParameter("@Action", registryProblem.Action.ToString()),
                                                                new SQLiteParameter("@Description", registryProblem.Description),
                                                                new SQLiteParameter("@Inserted", App.lastActionStart)
                                                                };

            // Create new one
            DB.ExecuteNonQuery("INSERT INTO RegistryProblems(Category, KeyName, ValueName, ValueKind, Value, OldValue, Action, Description, Inserted) " +
                "VALUES(@Category, @KeyName, @ValueName, @ValueKind, @Value, @OldValue, @Action, @Description, @Inserted);", parameters, true);
        }

        /// <summary>
        /// Deletes problem with specified category.
        /// </summary>
        /// <param name="category">RegistryProblems category.</param>
        /// <param name="registryProblem">RegistryProblems problem.</param>
        public static void DeleteRegistryProblem(string category, RegistryProblem registryProblem, string restorationPoint)
        {
            // Removes the rows of one category, key and value name whose Inserted, normalized by
            // SQLite's DATETIME to YYYY-MM-DD HH:MM:SS, equals restorationPoint. The point must be
            // passed in that form. A null point becomes an empty string, which no DATETIME result
            // equals, so nothing is deleted.
            if (string.IsNullOrEmpty(category) || registryProblem == null)
            {
                return;
            }

            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@Category", category), 
                                                                new SQLiteParameter("@KeyName", registryProblem.KeyName), 
                                                                new SQLiteParameter("@ValueName", registryProblem.ValueName),
                                                                new SQLiteParameter("@RestorationPoint", restorationPoint ?? "") };

            DB.ExecuteNonQuery("DELETE FROM RegistryProblems WHERE Category=@Category AND KeyName=@KeyName AND ValueName=@ValueName AND DATETIME(Inserted) = @RestorationPoint;", parameters, true);
        }

        public static void DeleteOldRegistryProblems()
        {
            // Keeps only RESTORE rows. Every other category is removed, including the SERVICE
            // answers from UpdateUnnecessaryService.
            DB.ExecuteNonQuery("DELETE FROM RegistryProblems WHERE Category<>'RESTORE';", true);
        }

        /// <summary>
        /// Reads the problems of one category, optionally only those whose DATETIME(Inserted)
        /// equals inserted, and turns stored text back into typed values. A null or empty category
        /// matches no row AddRegistryProblem writes, so the list comes back empty. If merging the
        /// parameters fails, the failure is reported and the empty list is returned.
        /// </summary>
        public static List<RegistryProblem> LoadRegistryProblems(string category, string inserted)
        {
            List<RegistryProblem> result = new List<RegistryProblem>();

            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@Category", category ?? ""), 
                                                                new SQLiteParameter("@Inserted", inserted ?? "") };

            string commandText;

            try
            {
                commandText = Utils.ParseSqlCommand("SELECT * FROM RegistryProblems WHERE Category=@Category" + (string.IsNullOrEmpty(inserted) ? "" : " AND DATETIME(Inserted) = @Inserted"), parameters);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
                return result;
            }

            DB.ExecuteReader(commandText, 
                (row) => 
                {
                    RegistryProblem item = new RegistryProblem();

                    // Enum.Parse ignores case but throws on a name the enum lacks. That ends the
                    // read in ExecuteReader, keeping the items built so far.
                    item.Action = (RegistryProblem.ActionType)Enum.Parse(typeof(RegistryProblem.ActionType), row["Action"], true);
                    item.Category = row["Category"];
                    item.Description = row["Description"];
                    item.KeyName = row["KeyName"];
                    item.ValueName = row["ValueName"];
                    item.ValueKind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), row["ValueKind"], true);
                    item.Value = row["Value"];
                    item.OldValue = row["OldValue"];

                    // String, ExpandString and MultiString values stay as read. For other kinds,
                    // empty text becomes null and non-empty text is converted. Binary and Unknown
                    // are decoded from base64, so "AQI=" gives the bytes 1 and 2. DWord becomes an
                    // int, so "42" gives 42, and QWord becomes a long. Any other kind keeps its
                    // text. A DWord text beyond the int range, such as "4294967295", throws and
                    // stops the read.
                    if (item.ValueKind != RegistryValueKind.String && item.ValueKind != RegistryValueKind.ExpandString && item.ValueKind != RegistryValueKind.MultiString)
                    {
                        if (string.IsNullOrEmpty((string)item.Value))
                        {
                            item.Value = null;
                        }
                        else
                        {
                            switch (item.ValueKind)
                            {
                                case RegistryValueKind.String:
                                case RegistryValueKind.ExpandString:
                                    break;
                                case RegistryValueKind.Binary:
                                    item.Value = Convert.FromBase64String((string)item.Value);
                                    break;
                                case RegistryValueKind.DWord:
                                    item.Value = Convert.ToInt32((string)item.Value);
                                    break;
                                case RegistryValueKind.QWord:
                                    item.Value = Convert.ToInt64((string)item.Value);
                                    break;
                                case RegistryValueKind.Unknown:
                                    item.Value = Convert.FromBase64String((string)item.Value);
                                    break;
                                default:
                                    break;
                            }
                        }

                        // OldValue is converted by the same rules as Value, based on the same
                        // ValueKind.
                        if (string.IsNullOrEmpty((string)item.OldValue))
                        {
                            item.OldValue = null;
                        }
                        else
                        {
                            switch (item.ValueKind)
                            {
                                case RegistryValueKind.String:
                                case RegistryValueKind.ExpandString:
                                    break;
                                case RegistryValueKind.Binary:
                                    item.OldValue = Convert.FromBase64String((string)item.OldValue);
                                    break;
                                case RegistryValueKind.DWord:
                                    item.OldValue = Convert.ToInt32((string)item.OldValue);
                                    break;
                                case RegistryValueKind.QWord:
                                    item.OldValue = Convert.ToInt64((string)item.OldValue);
                                    break;
                                case RegistryValueKind.Unknown:
                                    item.OldValue = Convert.FromBase64String((string)item.OldValue);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    result.Add(item);

                });

            return result;
        }

        /// <summary>
        /// Lists each distinct Inserted stamp among RESTORE rows, as stored and in no set order.
        /// Each stamp stands for one restoration point, because AddRegistryProblem gives all rows
        /// of one action the same stamp.
        /// </summary>
        public static List<string> LoadRestorationPoints()
        {
            List<string> result = new List<string>();

            DB.ExecuteReader("SELECT DISTINCT(Inserted) FROM RegistryProblems WHERE Category='RESTORE'",
                (row) =>
                {
                    string restorationPoint = row["Inserted"];

                    result.Add(restorationPoint);
                });

            return result;
        }

        // StartupApplications
        public static long GetBootID(BootDetails bd)
        {
            // Retrieving Boot ID
            SQLiteParameter[] bootParameters = new SQLiteParameter[] {
                            new SQLiteParameter("@Idle", bd.Idle), 
                            new SQLiteParameter("@LoginToIdle", bd.LoginToIdle),
                            new SQLiteParameter("@WinlogonToIdle", bd.WinlogonToIdle),
                            new SQLiteParameter("@UptimeAtIdle", bd.UptimeAtIdle)
                        };

            // A boot matches only when all four measures are equal. Idle is UNIQUE in Boots, so a
            // boot with a known Idle but other timings misses the lookup, fails the insert with a
            // report, and gets -1.
            string resultID = DB.ExecuteScalar("SELECT ID FROM Boots WHERE Idle=@Idle AND LoginToIdle=@LoginToIdle AND WinlogonToIdle=@WinlogonToIdle AND UptimeAtIdle=@UptimeAtIdle;", bootParameters);

            // If the boot doesn't exist in the database, insert it.
            if (resultID == null)
            {
                resultID = DB.ExecuteScalar("INSERT INTO Boots(Idle, LoginToIdle, WinlogonToIdle, UptimeAtIdle) VALUES(@Idle, @LoginToIdle, @WinlogonToIdle, @UptimeAtIdle); SELECT last_insert_rowid();", bootParameters, true);
            }

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            return -1;
        }

        /// <summary>
        /// Always inserts with no lookup first, so each call adds a row even for a process already
        /// stored. GetBootApplicationsSummary averages these rows per command line. A null detail
        /// or an IDBoot of -1 writes nothing and returns -1.
        /// </summary>
        public static long SaveBootApplication(BootApplicationDetails bad)
        {
            if (bad == null || bad.IDBoot == -1)
            {
                return -1;
            }

            // Saving Boot Application
            SQLiteParameter[] bootApplicationParameters = new SQLiteParameter[] {
                            new SQLiteParameter("@IDBoot", bad.IDBoot), 
                            new SQLiteParameter("@ProcessId", bad.ProcessId),
                            new SQLiteParameter("@ParentProcessId", bad.ParentProcessId),
                            new SQLiteParameter("@Name", bad.Name),
                            new SQLiteParameter("@CommandLine", bad.CommandLine),
                            new SQLiteParameter("@CreationDate", bad.CreationDate),
                            new SQLiteParameter("@LoadTime", bad.LoadTime),
                            new SQLiteParameter("@TotalProcessorTime", bad.TotalProcessorTime),
                            new SQLiteParameter("@TotalTransferCount", bad.TotalTransferCount),
                            new SQLiteParameter("@PeakVirtualMemory", bad.PeakVirtualMemory)
                        };

            string resultID = DB.ExecuteScalar("INSERT INTO BootApplications(IDBoot, ProcessId, ParentProcessId, Name, CommandLine, CreationDate, LoadTime, TotalProcessorTime, TotalTransferCount, PeakVirtualMemory) VALUES(@IDBoot, @ProcessId, @ParentProcessId, @Name, @CommandLine, @CreationDate, @LoadTime, @TotalProcessorTime, @TotalTransferCount, @PeakVirtualMemory); SELECT last_insert_rowid();", bootApplicationParameters, true);

            if (resultID != null)
            {
                return Convert.ToInt64(resultID);
            }

            return -1;
        }

        /// <summary>
        /// Startups is outer-joined to the locations its scans saw, so a startup seen at two
        /// locations yields two entries. A startup never linked to a scan still appears, with an
        /// empty Path. Subquery q averages BootApplications per CommandLine and is joined where
        /// that equals the startup's ValueData, so LoadTime rows of 2.0 and 4.0 give 3.0. A startup
        /// with no matching boot rows gets -1 in every average.
        /// </summary>
        public static BootApplicationSummary[] GetBootApplicationsSummary()
        {
            var resultList = new List<BootApplicationSummary>();

            // Total list
            DB.ExecuteReader("SELECT DISTINCT s.ID, ValueName, Path, ValueData, ValueType, Action, q.* FROM Startups s LEFT OUTER JOIN ScanStartupApplications ssa ON (s.ID = ssa.IDStartup) LEFT OUTER JOIN Locations l ON (ssa.IDLocation = l.ID) LEFT OUTER JOIN (SELECT CommandLine, AVG(LoadTime) AS AvgLoadingTime, AVG(TotalProcessorTime) AS AvgTotalProcessorTime, AVG(TotalTransferCount) AS AvgTotalTransferCount, AVG(PeakVirtualMemory) AS AvgPeakVirtualMemory FROM BootApplications GROUP BY CommandLine) q ON q.CommandLine = ValueData"
                , (row) =>
                {
                    BootApplicationSummary app = new BootApplicationSummary();

                    app.ID = row["ID"] == null ? -1 : Convert.ToInt64(row["ID"]);
                    app.Name = row["ValueName"] == null ? "" : row["ValueName"];
                    app.Path = row["Path"] == null ? "" : row["Path"];
                    app.Value = row["ValueData"] == null ? "" : row["ValueData"];
                    app.Type = row["ValueType"] == null ? "" : row["ValueType"];
                    // A NULL Action, as new Startups rows have, shows as Running. A stored number
                    // is turned back into the enum with Enum.ToObject.
                    app.Action = row["Action"] == null ? BootApplicationSummary.ActionType.Running : (BootApplicationSummary.ActionType)Enum.ToObject(typeof(BootApplicationSummary.ActionType), Convert.ToInt64(row["Action"]));
                    // Averages arrive as text and are parsed with the invariant culture, matching
                    // SQLite's '.' decimal separator whatever the system culture is.
                    app.AverageLoadingTime = row["AvgLoadingTime"] == null ? -1 : Convert.ToDouble(row["AvgLoadingTime"], CultureInfo.InvariantCulture);
                    app.AverageTotalProcessorTime = row["AvgTotalProcessorTime"] == null ? -1 : Convert.ToDouble(row["AvgTotalProcessorTime"], CultureInfo.InvariantCulture);
                    app.AverageTotalTransferCount = row["AvgTotalTransferCount"] == null ? -1 : Convert.ToDouble(row["AvgTotalTransferCount"], CultureInfo.InvariantCulture);
                    app.AveragePeakVirtualMemory = row["AvgPeakVirtualMemory"] == null ? -1 : Convert.ToDouble(row["AvgPeakVirtualMemory"], CultureInfo.InvariantCulture);

                    resultList.Add(app);
                });

            return resultList.ToArray();
        }


        /// <summary>
        /// Returns the boot with the greatest Idle, or null when Boots is empty. Idle is UNIQUE, so
        /// at most one row matches.
        /// </summary>
        public static BootDetails GetLastBootDetails()
        {
            BootDetails bd = null;

            DB.ExecuteReader("SELECT * FROM Boots WHERE Idle = (SELECT MAX(Idle) FROM Boots)"
                , (row) =>
                {
                    bd = new BootDetails();

                    bd.ID = row["ID"] == null ? -1 : Convert.ToInt64(row["ID"]);
                    bd.Idle = row["Idle"] == null ? DateTime.MinValue : Convert.ToDateTime(row["Idle"]);
                    bd.LoginToIdle = row["LoginToIdle"] == null ? -1 : Convert.ToDouble(row["LoginToIdle"], CultureInfo.InvariantCulture);
                    bd.WinlogonToIdle = row["WinlogonToIdle"] == null ? -1 : Convert.ToDouble(row["WinlogonToIdle"], CultureInfo.InvariantCulture);
                    bd.UptimeAtIdle = row["UptimeAtIdle"] == null ? -1 : Convert.ToDouble(row["UptimeAtIdle"], CultureInfo.InvariantCulture);
                });

            return bd;
        }

        /// <summary>
        /// The last count boots (every boot for -1), oldest first, for the boot time chart.
        /// </summary>
        public static List<BootGraph> GetLastBootDetails(int count, double estimate)
        {
            var resultList = new List<BootGraph>();

            // The inner query takes the newest count boots and the outer one sorts them back
            // oldest first. With boots A < B < C < D by Idle and count 2, the result is C then D.
            // SQLite takes a negative LIMIT as no limit. Utils.ParseSqlCommand runs here, outside
            // ExecuteReader's catch, so a failure in it reaches the caller.
            DB.ExecuteReader(Utils.ParseSqlCommand("SELECT * FROM (SELECT * FROM Boots ORDER BY Idle DESC LIMIT @Count) ORDER BY Idle", new SQLiteParameter[] { new SQLiteParameter("@Count", count) })
                , (row) =>
                {
                    BootGraph bg = new BootGraph();

                    bg.ID = Convert.ToInt64(row["ID"]);
                    bg.Idle = Convert.ToDateTime(row["Idle"]);
                    bg.LoginToIdle = Convert.ToDouble(row["LoginToIdle"], CultureInfo.InvariantCulture);
                    bg.WinlogonToIdle = Convert.ToDouble(row["WinlogonToIdle"], CultureInfo.InvariantCulture);
                    bg.UptimeAtIdle = Convert.ToDouble(row["UptimeAtIdle"], CultureInfo.InvariantCulture);

                    resultList.Add(bg);
                });

            return resultList;
        }

        /// <summary>
        /// The fixes made after the boot before this one and up to this boot: one per restoration
        /// point (the RESTORE rows of one fix run), telling whether it changed services, startup
        /// entries or other system settings.
        /// </summary>
        public static ObservableCollection<FixesGraph> GetFixesDetails(long bootID)
        {
            // An unknown bootID matches no Boots row, and the collection comes back empty.
            var resultList = new ObservableCollection<FixesGraph>();

            // For boot b, takes RESTORE rows stamped after the previous boot's Idle and up to b's
            // own Idle. With no earlier boot, IFNULL gives '' and every earlier stamp counts. Rows
            // are grouped by stamp: ID is the smallest row ID, and each flag is the MAX of a LIKE
            // test, so it is 1 when any row in the group matches. Keys under …\Services\… and
            // …\CurrentVersion\Run give Services 1, SystemStartup 1, System 0.
            // '%\CurrentVersion\Run%' also takes RunOnce and RunServices keys.
            DB.ExecuteReader(Utils.ParseSqlCommand(@"SELECT MIN(r.ID) AS ID, r.Inserted, MAX(r.KeyName LIKE '%\Services\%') AS Services, MAX(r.KeyName LIKE '%\CurrentVersion\Run%') AS SystemStartup, MAX(r.KeyName NOT LIKE '%\Services\%' AND r.KeyName NOT LIKE '%\CurrentVersion\Run%') AS System FROM RegistryProblems r, Boots b WHERE r.Category='RESTORE' AND b.ID=@ID AND r.Inserted <= b.Idle AND r.Inserted > IFNULL((SELECT MAX(Idle) FROM Boots WHERE Idle < b.Idle), '') GROUP BY r.Inserted ORDER BY r.Inserted", new SQLiteParameter[] { new SQLiteParameter("@ID", bootID) })
                , (row) =>
                {
                    FixesGraph fix = new FixesGraph();

                    fix.ID = Convert.ToInt64(row["ID"]);
                    fix.Start = Convert.ToDateTime(row["Inserted"]);
                    // Each group has a single stamp, so End equals Start, and Status is true for
                    // every entry.
                    fix.End = fix.Start;
                    fix.Services = row["Services"] == "1";
                    fix.SystemStartup = row["SystemStartup"] == "1";
                    fix.System = row["System"] == "1";
                    fix.Status = true;

                    resultList.Add(fix);
                });

            return resultList;
        }

        // Speed test
        public static void AddSpeedResult(SpeedTestControl.SpeedTestResult result)
        {
            // result.Server is dereferenced for three fields, so it must be set. DownloadResult
            // and UploadResult go into NOT NULL columns.
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@DateResult", result.DateResult),
                                                                new SQLiteParameter("@PingTime", result.PingTime),
                                                                new SQLiteParameter("@DownloadResult", result.DownloadResult),
                                                                new SQLiteParameter("@UploadResult", result.UploadResult),
                                                                new SQLiteParameter("@ServerName", result.Server.ServerName),
                                                                new SQLiteParameter("@CountryCode", result.Server.CountryCode),
                                                                new SQLiteParameter("@Domain", result.Server.Domain) };

            DB.ExecuteNonQuery("INSERT INTO SpeedResults(DateResult, PingTime, DownloadResult, UploadResult, ServerName, CountryCode, Domain) VALUES(@DateResult, @PingTime, @DownloadResult, @UploadResult, @ServerName, @CountryCode, @Domain);", parameters, true);
        }

        /// <summary>
        /// Every stored speed test, newest first, or only the newest one.
        /// </summary>
        public static ObservableCollection<SpeedTestControl.SpeedTestResult> GetSpeedResults(bool lastOnly)
        {
            var resultList = new ObservableCollection<SpeedTestControl.SpeedTestResult>();

            // ID order is insertion order, so DESC puts the newest first. An empty table gives an
            // empty collection.
            DB.ExecuteReader("SELECT * FROM SpeedResults ORDER BY ID DESC" + (lastOnly ? " LIMIT 1" : ""),
                (row) =>
                {
                    SpeedTestControl.SpeedTestResult result = new SpeedTestControl.SpeedTestResult() { Server = new SpeedTestControl.ServerInfo() };

                    // DateResult and PingTime come back as the text they were stored as. Only the
                    // two rates are parsed, with the invariant culture.
                    result.DateResult = row["DateResult"];
                    result.PingTime = row["PingTime"];
                    result.DownloadResult = Convert.ToDouble(row["DownloadResult"], CultureInfo.InvariantCulture);
                    result.UploadResult = Convert.ToDouble(row["UploadResult"], CultureInfo.InvariantCulture);
                    result.Server.ServerName = row["ServerName"];
                    result.Server.CountryCode = row["CountryCode"];
                    result.Server.Domain = row["Domain"];

                    resultList.Add(result);
                });

            return resultList;
        }

        // Drives, as written by the USB cache helper
        /// <summary>
        /// The drives of one Type ("removeable", "fixed"...), or every drive for an empty type.
        /// </summary>
        public static List<DBDriveInfo> GetDrivesInfos(string type)
        {
            var resultList = new List<DBDriveInfo>();

            // The @Type parameter is passed even when the filter is left out, and the text then
            // has no placeholder for it. A null type also means every drive.
            DB.ExecuteReader(Utils.ParseSqlCommand("SELECT * FROM Drives" + (string.IsNullOrEmpty(type) ? "" : " WHERE Type=@Type") + " ORDER BY Name", new SQLiteParameter[] { new SQLiteParameter("@Type", type) }),
                (row) =>
                {
                    DBDriveInfo drive = new DBDriveInfo();

                    drive.Name = row["Name"];
                    drive.TotalSize = Convert.ToInt64(row["TotalSize"]);
                    drive.FreeSize = Convert.ToInt64(row["FreeSize"]);
                    drive.FileSystem = row["FileSystem"];
                    drive.Type = row["Type"];
                    // Speed is read as int here but as long in GetHDDSpeed. Both read the same
                    // column.
                    drive.Speed = Convert.ToInt32(row["Speed"]);
                    drive.AccessTime = Convert.ToDouble(row["AccessTime"], CultureInfo.InvariantCulture);
                    // CacheInstalled is true only for the stored text "1".
                    drive.CacheInstalled = row["CacheInstalled"] == "1";
                    drive.CacheSize = Convert.ToInt64(row["CacheSize"]);
                    drive.CacheUsage = Convert.ToInt64(row["CacheUsage"]);
                    drive.GUID = row["GUID"];

                    resultList.Add(drive);
                });

            return resultList;
        }

        /// <summary>
        /// Speed (bytes per second) and access time (ms) of the first fixed drive, or null before
        /// the drives were measured.
        /// </summary>
        public static Tuple<long, double> GetHDDSpeed()
        {
            Tuple<long, double> result = null;

            // The first fixed drive by Name is used, so with fixed drives C: and D:, C: is chosen.
            // With no fixed row, result stays null.
            DB.ExecuteReader("SELECT Speed, AccessTime FROM Drives WHERE Type='fixed' ORDER BY Name LIMIT 1",
                (row) =>
                {
                    result = new Tuple<long, double>(Convert.ToInt64(row["Speed"]), Convert.ToDouble(row["AccessTime"], CultureInfo.InvariantCulture));
                });

            return result;
        }

        /// <summary>
        /// What is sent about this PC: the Windows version and the speed of its hard disk, or null
        /// before the disk was measured.
        /// </summary>
        public static PCInfo GetPCInfo()
        {
            Tuple<long, double> hddSpeed = DB.GetHDDSpeed();

            if (hddSpeed == null)
            {
                return null;
            }

            // Combines App.OSVersion with the disk figures. Without a fixed drive row the whole
            // info is null rather than partly filled.
            return new PCInfo { OSVersion = App.OSVersion, HDDSpeed = hddSpeed.Item1, HDDAccessTime = hddSpeed.Item2 };
        }

        public static string PCInfoToString(PCInfo pcInfo)
        {
            // The invariant culture keeps the text stable: a speed of 52428800 and an access time
            // of 12.5 give "…;HDDSpeed=52428800;HDDAccessTime=12.5" on any system culture. A null
            // pcInfo throws.
            return string.Format(CultureInfo.InvariantCulture, "OS={0};HDDSpeed={1};HDDAccessTime={2}", pcInfo.OSVersion, pcInfo.HDDSpeed, pcInfo.HDDAccessTime);
        }

        /// <summary>
        /// True when this info differs from the one last sent ("PCInfo").
        /// </summary>
        public static bool SendPCInfo(PCInfo pcInfo)
        {
            // When "PCInfo" was never stored, GetSettingValue returns null and the result is
            // always true. Only a stored value in the PCInfoToString form, equal to the current
            // one, makes this false.
            return DB.PCInfoToString(pcInfo) != DB.GetSettingValue("PCInfo");
        }

        /// <summary>
        /// The drives not sent yet: those whose GUID is not in the '|'-joined "DriveInfos".
        /// </summary>
        public static List<LogStartupApplicationsServices.DriveInfo> SendDriveInfos(List<DBDriveInfo> drives)
        {
            var resultList = new List<LogStartupApplicationsServices.DriveInfo>();
            // A missing setting becomes "" and splits into one empty entry, so every drive with a
            // non-empty GUID counts as not sent. With "A|B" stored and drives A and C, only C is
            // returned. Matching is exact and case-sensitive. This method only reads the setting
            // and never writes it.
            var sent = new List<string>((DB.GetSettingValue("DriveInfos") ?? "").Split('|'));

            foreach (DBDriveInfo drive in drives)
            {
                if (!sent.Contains(drive.GUID))
                {
                    resultList.Add(new LogStartupApplicationsServices.DriveInfo { DriveID = drive.GUID });
                }
            }

            return resultList;
        }

        // Background applications
        /// <summary>
        /// The hashes of the applications the scans found, for asking what other users do with
        /// them.
        /// </summary>
        public static string[] GetBackgroundAppsHashes()
        {
            var resultList = new List<string>();

            // Only applications with a SentApplications row are included, and DISTINCT lists each
            // hash once even when several rows share it.
            DB.ExecuteReader("SELECT DISTINCT FileHash FROM Applications a, SentApplications sa WHERE a.ID = sa.IDApplication",
                (row) =>
                {
                    resultList.Add(row["FileHash"]);
                });

            return resultList.ToArray();
        }

        /// <summary>
        /// The applications the scans found, one per hash, with the services they run, whether
        /// those are disabled (Start 4), the action the user chose (ALLOW until one is chosen), the
        /// default action the web service gave, and how many users allow them, in percent. With
        /// decidedOnly, only those with a chosen or a default action.
        /// </summary>
        public static BackgroundApplication[] GetBackgroundApplications(bool decidedOnly)
        {
            var resultList = new List<BackgroundApplication>();

            // Grouping by FileHash merges applications that share a hash, taking ID and names from
            // one of them. Services joins the subkey names of every linked service with ", ", and
            // DisabledServices counts links with Start 4. Importance uses integer arithmetic:
            // ALLOW counted 3 times out of 8 gives 300/8 = 37. A hash without ApplicationsActions
            // rows sums to NULL and reads as 0. The left join keeps applications that have no
            // BackgroundApplications row.
            DB.ExecuteReader("SELECT a.ID, a.FileHash, a.ProductName, a.CompanyName, a.DefaultAction, ba.Action, ba.UseDefaultAction, " +
                "(SELECT group_concat(s.SubKeyName, ', ') FROM ScanServiceApplications ssa, Services s WHERE ssa.IDApplication = a.ID AND s.ID = ssa.IDService) AS Services, " +
                "(SELECT COUNT(*) FROM ScanServiceApplications ssa, Services s WHERE ssa.IDApplication = a.ID AND s.ID = ssa.IDService AND s.Start = 4) AS DisabledServices, " +
                "(SELECT SUM(CASE WHEN Action = " + (int)Utils.ApplicationAction.ALLOW + " THEN Count ELSE 0 END) * 100 / SUM(Count) FROM ApplicationsActions aa WHERE aa.FileHash = a.FileHash) AS Importance " +
                "FROM Applications a LEFT OUTER JOIN BackgroundApplications ba ON (ba.FileHash = a.FileHash) " +
                "WHERE a.ID IN (SELECT IDApplication FROM SentApplications)" + (decidedOnly ? " AND (ba.Action IS NOT NULL OR a.DefaultAction IS NOT NULL)" : "") + " GROUP BY a.FileHash",
                (row) =>
                {
                    BackgroundApplication app = new BackgroundApplication();

                    app.ID = Convert.ToInt64(row["ID"]);
                    app.Hash = row["FileHash"];
                    app.Name = row["ProductName"] ?? "";
                    app.Publisher = row["CompanyName"] ?? "";
                    app.Services = row["Services"] ?? "";
                    // COUNT never yields NULL, so Disabled is false only for an exact "0".
                    app.Disabled = row["DisabledServices"] != "0";
                    app.DefaultAction = row["DefaultAction"] == null ? (int)Utils.ApplicationAction.ALLOW : Convert.ToInt32(row["DefaultAction"]);
                    app.Action = row["Action"] == null ? (int)Utils.ApplicationAction.ALLOW : Convert.ToInt32(row["Action"]);
                    // With no stored choice, the application counts as using the default action.
                    app.UseDefaultAction = row["UseDefaultAction"] == null || row["UseDefaultAction"] == "1";
                    app.ImportanceValue = row["Importance"] == null ? 0 : Convert.ToInt32(row["Importance"]);

                    resultList.Add(app);
                });

            return resultList.ToArray();
        }

        /// <summary>
        /// Keeps the action the user chose for an application. Returns -1 for an unknown hash.
        /// </summary>
        public static int UpdateBackgroundApplicationAction(string hash, int action, bool useDefaultAction)
        {
            // The hash must belong to an Applications row. FileHash is the primary key of
            // BackgroundApplications, so INSERT OR REPLACE keeps one row per hash and the latest
            // call wins. 1 is returned once the write is issued, even if it failed and was
            // reported.
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@FileHash", hash),
                                                                new SQLiteParameter("@Action", action),
                                                                new SQLiteParameter("@UseDefaultAction", useDefaultAction ? 1 : 0) };

            if (DB.ExecuteScalar("SELECT ID FROM Applications WHERE FileHash=@FileHash;", parameters) == null)
            {
                return -1;
            }

            DB.ExecuteNonQuery("INSERT OR REPLACE INTO BackgroundApplications(FileHash, Action, UseDefaultAction) VALUES(@FileHash, @Action, @UseDefaultAction);", parameters, true);

            return 1;
        }

        /// <summary>
        /// The hash of each sent application in this state; the web service answers with the
        /// default actions that UpdateSentApplications keeps.
        /// </summary>
        public static BackgroundApp[] GetSentBackgroundApplications(int status)
        {
            var resultList = new List<BackgroundApp>();

            // Reuses GetSentApplications, so a hash appears once per sent row. An application sent
            // with two command lines yields its hash twice.
            foreach (StartupApp app in DB.GetSentApplications(status))
            {
                resultList.Add(new BackgroundApp { fileHash = app.fileHash });
            }

            return resultList.ToArray();
        }

        // Unnecessary services
        /// <summary>
        /// Keeps the wizard's answer for each service as its SERVICE problem, described as
        /// "ANSWERED;IsNeeded;QuestionCategory;SafetyLevel", replacing the one stored before.
        /// </summary>
        public static void UpdateUnnecessaryService(IEnumerable<ServiceProblem> services)
        {
            // Deleting by key and value name first leaves one SERVICE row per service. The
            // Description is set on the caller's object, and booleans format as True or False, so
            // IsNeeded true writes "True" in the second field. AddRegistryProblem stamps the new
            // row with App.lastActionStart. A null sequence throws.
            foreach (ServiceProblem service in services)
            {
                SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@KeyName", service.KeyName), 
                                                                    new SQLiteParameter("@ValueName", service.ValueName) };

                DB.ExecuteNonQuery("DELETE FROM RegistryProblems WHERE Category='SERVICE' AND KeyName=@KeyName AND ValueName=@ValueName;", parameters, true);

                service.Description = string.Format("ANSWERED;{0};{1};{2}", service.IsNeeded, service.QuestionCategory, service.SafetyLevel);
                DB.AddRegistryProblem("SERVICE", service);
            }
        }

        // Toolbars
        /// <summary>
        /// The known toolbars and add-ons that ToolbarsScanner looks for.
        /// </summary>
        public static ObservableCollection<BrowserExtensionProblem> GetToolbarList()
        {
            // Location is returned exactly as stored, format placeholder included. Only Name,
            // Location and the browser number are read, so ExtensionType keeps its default.
            var resultList = new ObservableCollection<BrowserExtensionProblem>();

            DB.ExecuteReader("SELECT * FROM Toolbars",
                (row) =>
                {
                    BrowserExtensionProblem toolbar = new BrowserExtensionProblem();

                    toolbar.Name = row["Name"];
                    toolbar.Location = row["Location"];
                    toolbar.TypeOfBrowser = (BrowserType)Convert.ToInt32(row["Browser"]);

                    resultList.Add(toolbar);
                });

            return resultList;
        }

        /// <summary>
        /// Each call adds a row with no duplicate check, stamped with App.lastActionStart like the
        /// registry problems of the same action. Browser and ExtensionType are stored as enum
        /// numbers.
        /// </summary>
        public static void AddDetectedToolbar(BrowserExtensionProblem toolbar)
        {
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@Name", toolbar.Name),
                                                                new SQLiteParameter("@Location", toolbar.Location),
                                                                new SQLiteParameter("@Browser", (int)toolbar.TypeOfBrowser),
                                                                new SQLiteParameter("@ExtensionType", (int)toolbar.ExtensionType),
                                                                new SQLiteParameter("@Inserted", App.lastActionStart) };

            DB.ExecuteNonQuery("INSERT INTO DetectedToolbars(Name, Location, Browser, ExtensionType, Inserted) VALUES(@Name, @Location, @Browser, @ExtensionType, @Inserted);", parameters, true);
        }

        #endregion

        /// <summary>
        /// Builds every table and seeds the startup locations and the toolbar list. Each statement
        /// runs separately, so one failure does not stop the later ones.
        /// </summary>
        private static void CreateDB()
        {
            // Applications has no unique key, so GetApplicationID's lookup on FileLength and
            // FileHash is what keeps one row per file. DefaultAction stays NULL until
            // UpdateSentApplications fills it.
            string sql = @"CREATE TABLE [Applications] (
                            [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                            [CompanyName] TEXT  NULL,
                            [ProductName] TEXT  NULL,
                            [ProductVersion] TEXT  NULL,
                            [FileLength] INTEGER  NOT NULL,
                            [FileHash] TEXT  NOT NULL,
                            [FileVersion] TEXT  NULL,
                            [FileDescription] TEXT  NULL,
                            [Language] TEXT  NULL,
                            [DefaultAction] INTEGER  NULL
                            )";
            // If some tables already exist, their CREATE statements fail and are reported, and the
            // seed inserts with fixed IDs fail on their keys. Missing tables are still created.
            DB.ExecuteNonQuery(sql, true);


            // One count per hash and action, as the composite key allows.
            // GetBackgroundApplications sums these counts into Importance.
            sql = @"CREATE TABLE [ApplicationsActions] (
                        [FileHash] TEXT  NOT NULL,
                        [Action] INTEGER  NOT NULL,
                        [Count] INTEGER  NOT NULL,
                        PRIMARY KEY ([FileHash],[Action])
                    )";
            DB.ExecuteNonQuery(sql, true);


            // One row per process measured at a boot. CommandLine links these rows to
            // Startups.ValueData in the summary by text, not by key.
            sql = @"CREATE TABLE [BootApplications] (
                        [ID] INTEGER  NOT NULL
                    PRIMARY KEY AUTOINCREMENT,
                        [IDBoot] INTEGER  NOT NULL,
                        [ProcessId] INTEGER  NOT NULL,
                        [ParentProcessId] INTEGER  NOT NULL,
                        [Name] TEXT  NOT NULL,
                        [CommandLine] TEXT  NULL,
                        [CreationDate] TIMESTAMP  NULL,
                        [LoadTime] REAL  NULL,
                        [TotalProcessorTime] REAL  NULL,
                        [TotalTransferCount] REAL  NULL,
                        [PeakVirtualMemory] REAL  NULL,
                        FOREIGN KEY(IDBoot) REFERENCES Boots(ID)
                    )";
            DB.ExecuteNonQuery(sql, true);


            // Idle is UNIQUE, one row per boot. GetFixesDetails and GetLastBootDetails order and
            // split boots by it.
            sql = @"CREATE TABLE [Boots] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [Idle] TIMESTAMP  UNIQUE NOT NULL,
                        [LoginToIdle] REAL  NOT NULL,
                        [WinlogonToIdle] REAL  NOT NULL,
                        [UptimeAtIdle] REAL  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // Path is UNIQUE, so one path cannot be stored under two Types.
            sql = @"CREATE TABLE [Locations] (
                        [ID] INTEGER  NOT NULL
                    PRIMARY KEY AUTOINCREMENT,
                        [Path] TEXT  UNIQUE NOT NULL,
                        [Type] INTEGER  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // Value and OldValue are text for every kind, and LoadRegistryProblems converts
            // non-string kinds back. Rows sharing Inserted form one restoration point.
            sql = @"CREATE TABLE [RegistryProblems] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [Category] TEXT  NOT NULL,
                        [KeyName] TEXT  NOT NULL,
                        [ValueName] TEXT  NOT NULL,
                        [ValueKind] TEXT  NOT NULL,
                        [Value] TEXT  NULL,
                        [OldValue] TEXT  NULL,
                        [Action] TEXT  NOT NULL,
                        [Description] TEXT  NOT NULL,
                        [Inserted] TIMESTAMP  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // The key covers scan, service and application, so each combination is linked once.
            sql = @"CREATE TABLE [ScanServiceApplications] (
                        [IDScan] INTEGER  NOT NULL,
                        [IDService] INTEGER  NOT NULL,
                        [IDApplication] INTEGER  NULL,
                        PRIMARY KEY ([IDScan],[IDService],[IDApplication]),
                    FOREIGN KEY(IDScan) REFERENCES Scans(ID)
                    FOREIGN KEY(IDService) REFERENCES Services(ID)
                    FOREIGN KEY(IDApplication) REFERENCES Applications(ID)
                    )";
            DB.ExecuteNonQuery(sql, true);


            sql = @"CREATE TABLE [ScanStartupApplications] (
                        [IDScan] INTEGER  NOT NULL,
                        [IDLocation] INTEGER  NOT NULL,
                        [IDStartup] INTEGER  NOT NULL,
                        [IDApplication] INTEGER  NULL,
                        PRIMARY KEY ([IDScan],[IDLocation],[IDStartup],[IDApplication]),
                        FOREIGN KEY(IDScan) REFERENCES Scans(ID),
                        FOREIGN KEY(IDLocation) REFERENCES Locations(ID),
                        FOREIGN KEY(IDStartup) REFERENCES Startups(ID),
                        FOREIGN KEY(IDApplication) REFERENCES Applications(ID)
                    )";
            DB.ExecuteNonQuery(sql, true);


            // Start defaults to the insert time, which ScanStarted relies on. GetStartupActions
            // picks the newest scans by Start, and ScanEnded adds to Status.
            sql = @"CREATE TABLE [Scans] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [Start] TIMESTAMP DEFAULT CURRENT_TIMESTAMP NOT NULL,
                        [End] TIMESTAMP  NULL,
                        [Status] INTEGER  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // Status 0 marks rows not yet received and 1 rows received, as set by
            // UpdateSentApplications.
            sql = @"CREATE TABLE [SentApplications] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [IDApplication] INTEGER  NOT NULL,
                        [CommandLine] TEXT  NULL,
                        [IsService] BOOLEAN  NOT NULL,
                        [Status] INTEGER  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            sql = @"CREATE TABLE [Services] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [SubKeyName] TEXT  NOT NULL,
                        [ImagePath] TEXT  NOT NULL,
                        [Type] INTEGER  NOT NULL,
                        [Start] INTEGER  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // The static constructor tests for this table to decide whether the schema exists.
            // Name is UNIQUE, and SetSettingValue checks for it before inserting.
            sql = @"CREATE TABLE [Settings] (
                        [ID] INTEGER  NOT NULL
                    PRIMARY KEY AUTOINCREMENT,
                        [Name] TEXT  UNIQUE NOT NULL,
                        [Value] TEXT  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            sql = @"CREATE TABLE [StartupLocations] (
                        [ID] INTEGER  NOT NULL
                    PRIMARY KEY AUTOINCREMENT,
                        [Path] TEXT  UNIQUE NOT NULL,
                        [Type] INTEGER  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // Action stays NULL until UpdateStartupAction sets it, and the summary shows NULL as
            // Running.
            sql = @"CREATE TABLE [Startups] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [ValueName] TEXT  NOT NULL,
                        [ValueData] TEXT  NOT NULL,
                        [ValueType] TEXT  NOT NULL,
                        [Action] INTEGER  NULL,
                        [DefaultAction] INTEGER  NULL,
                        [UseDefaultAction] BOOLEAN  NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // FileHash as primary key makes the INSERT OR REPLACE in
            // UpdateBackgroundApplicationAction overwrite an earlier choice.
            sql = @"CREATE TABLE [BackgroundApplications] (
                        [FileHash] TEXT  PRIMARY KEY NOT NULL,
                        [Action] INTEGER  NOT NULL,
                        [UseDefaultAction] BOOLEAN  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            sql = @"CREATE TABLE [SpeedResults] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [DateResult] TEXT  NULL,
                        [PingTime] TEXT  NULL,
                        [DownloadResult] REAL  NOT NULL,
                        [UploadResult] REAL  NOT NULL,
                        [ServerName] TEXT  NULL,
                        [CountryCode] TEXT  NULL,
                        [Domain] TEXT  NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // GUID is UNIQUE and is the value SendDriveInfos compares with the stored list.
            sql = @"CREATE TABLE [Drives] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [Name] TEXT  NOT NULL,
                        [GUID] TEXT  UNIQUE NOT NULL,
                        [Type] TEXT  NOT NULL,
                        [FileSystem] TEXT  NULL,
                        [TotalSize] INTEGER  NOT NULL,
                        [FreeSize] INTEGER  NOT NULL,
                        [Speed] INTEGER  NOT NULL,
                        [AccessTime] REAL  NOT NULL,
                        [CacheInstalled] BOOLEAN  NOT NULL,
                        [CacheSize] INTEGER  NOT NULL,
                        [CacheUsage] INTEGER  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            sql = @"CREATE TABLE [Toolbars] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [Name] TEXT  NOT NULL,
                        [Location] TEXT  NOT NULL,
                        [Browser] INTEGER  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // Unlike Toolbars, detected rows also carry ExtensionType and the stamp of the action
            // that found them.
            sql = @"CREATE TABLE [DetectedToolbars] (
                        [ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,
                        [Name] TEXT  NOT NULL,
                        [Location] TEXT  NOT NULL,
                        [Browser] INTEGER  NOT NULL,
                        [ExtensionType] INTEGER  NOT NULL,
                        [Inserted] TIMESTAMP  NOT NULL
                    )";
            DB.ExecuteNonQuery(sql, true);


            // Registry locations get IDs 1 to 28 with Type 1, each key paired with its Wow6432Node
            // twin under HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER. The two Start menu folders get
            // 100 and 101 with Type 2 and keep their environment variables unexpanded. With
            // explicit IDs, running this a second time fails on the primary key instead of adding
            // copies.
            sql = @"INSERT INTO [StartupLocations] SELECT 1, 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\RunServicesOnce' AS Path, 1 AS Type
UNION SELECT 2, 'HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\RunServicesOnce' AS Path, 1 AS Type
UNION SELECT 3, 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\RunServices' AS Path, 1 AS Type
UNION SELECT 4, 'HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\RunServices' AS Path, 1 AS Type
UNION SELECT 5, 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce' AS Path, 1 AS Type
UNION SELECT 6, 'HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\RunOnce' AS Path, 1 AS Type
UNION SELECT 7, 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce\Setup' AS Path, 1 AS Type
UNION SELECT 8, 'HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\RunOnce\Setup' AS Path, 1 AS Type
UNION SELECT 9, 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run' AS Path, 1 AS Type
UNION SELECT 10, 'HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run' AS Path, 1 AS Type
UNION SELECT 11, 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnceEx' AS Path, 1 AS Type
UNION SELECT 12, 'HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\RunOnceEx' AS Path, 1 AS Type
UNION SELECT 13, 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\RunEx' AS Path, 1 AS Type
UNION SELECT 14, 'HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\RunEx' AS Path, 1 AS Type
UNION SELECT 15, 'HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunOnce' AS Path, 1 AS Type
UNION SELECT 16, 'HKEY_CURRENT_USER\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\RunOnce' AS Path, 1 AS Type
UNION SELECT 17, 'HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunOnce\Setup' AS Path, 1 AS Type
UNION SELECT 18, 'HKEY_CURRENT_USER\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\RunOnce\Setup' AS Path, 1 AS Type
UNION SELECT 19, 'HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run' AS Path, 1 AS Type
UNION SELECT 20, 'HKEY_CURRENT_USER\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run' AS Path, 1 AS Type
UNION SELECT 21, 'HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunOnceEx' AS Path, 1 AS Type
UNION SELECT 22, 'HKEY_CURRENT_USER\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\RunOnceEx' AS Path, 1 AS Type
UNION SELECT 23, 'HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunEx' AS Path, 1 AS Type
UNION SELECT 24, 'HKEY_CURRENT_USER\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\RunEx' AS Path, 1 AS Type
UNION SELECT 25, 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer\Run' AS Path, 1 AS Type
UNION SELECT 26, 'HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Policies\Explorer\Run' AS Path, 1 AS Type
UNION SELECT 27, 'HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Policies\Explorer\Run' AS Path, 1 AS Type
UNION SELECT 28, 'HKEY_CURRENT_USER\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Policies\Explorer\Run' AS Path, 1 AS Type
UNION SELECT 100, '%ALLUSERSPROFILE%\Start Menu\Programs\Startup' AS Path, 2 AS Type
UNION SELECT 101, '%USERPROFILE%\Start Menu\Programs\Startup' AS Path, 2 AS Type";
            DB.ExecuteNonQuery(sql, true);


            // Browser is the BrowserType number (1 IE, 2 Firefox). An IE toolbar is its CLSID key,
            // {0} taking the scanner's Wow6432Node prefix; a Firefox one is its extension folder
            // name under each profile's extensions folder.
            sql = @"INSERT INTO [Toolbars] SELECT 1, 'Google Toolbar' AS Name, 'HKEY_LOCAL_MACHINE\SOFTWARE\{0}Classes\CLSID\{2318C2B1-4965-11d4-9B18-009027A5CD4F}' AS Location, 1 AS Browser
UNION SELECT 2, 'Yahoo! Toolbar' AS Name, 'HKEY_LOCAL_MACHINE\SOFTWARE\{0}Classes\CLSID\{EF99BD32-C1FB-11D2-892F-0090271D4F88}' AS Location, 1 AS Browser
UNION SELECT 3, 'Google Toolbar' AS Name, '{3112ca9c-de6d-4884-a869-9855de68056c}' AS Location, 2 AS Browser";
            DB.ExecuteNonQuery(sql, true);
        }
    }
}
