/*
 * Holds one process-wide instance, created lazily, that carries the session state of the link
 * program: the signed-in employee, workstation, company, inventory group, the PersistenceManager,
 * loaded form labels, permissions and update progress. Most members read or change that shared
 * state through Instance, so PersistenceManager has to be assigned before the connection, save,
 * cache and persistence-order helpers are used. Saves first connect if needed, then call
 * SaveChanges, which retries on connection-type failures; when a save exception reaches the outer
 * handlers, the pending changes are rejected. It also checks ClickOnce deployments for updates,
 * tracks the asynchronous download through event handlers, and writes a daily memory-usage log
 * with age-based cleanup.
 */
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.Drawing;
using System.Globalization;
using System.Linq;
using EntityServices.Enums;
using EntityServices.Models;
using EntityServices.Services;
using EntityServices.Utilities;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Interfaces;
using RT2_5.Models.Unmapped;
using System.Xml;
using System.Security.Policy;
using System.Security;
using System.Security.Permissions;
using System.Xml.Linq;
using System.ComponentModel;





namespace RT_QBOnlineLink
{
    public sealed class GlobalPM
    {
        /// <summary>
        /// Lazy&lt;T&gt; with the default constructor is thread-safe, so the private constructor
        /// runs once, on the first read of Instance, even if several threads ask at the same time.
        /// </summary>
        private static readonly Lazy<GlobalPM> lazy = new Lazy<GlobalPM>(() => new GlobalPM());

        public static GlobalPM Instance
        {
            get { return lazy.Value; }
        }

        /// <summary>
        /// Captured once in the constructor, so it marks when the singleton was first touched
        /// rather than when the process started.
        /// </summary>
        public DateTime StartUpTime { get; }
        /// <summary>
        /// Taken from the culture that is current when the singleton is built; a later change of
        /// the thread culture does not update it.
        /// </summary>
        public string CurrencySymbol { get; }

        /// <summary>
        /// Fixed folder shared by WriteMemoryUsageLog and CleanupOldMemoryLogs; both create it if
        /// it is missing.
        /// </summary>
        private string _folderPathMemory = @"C:\ProgramData\DaldaRix\RT_QBOnlineLink\Logs\Memory\";
        /// <summary>
        /// Suffix used both to build memory log file names and as the end of the search pattern
        /// that cleanup deletes by, so the two must stay in step.
        /// </summary>
        private string _fileNameEnd = "-Log.txt";

        /// <summary>
        /// Starts as Normal; CheckQueryStrategy only returns a strategy and does not assign it
        /// here, so a caller has to store the result for GetQueryStrategy to see it.
        /// </summary>
        public QueryStrategy ActiveQueryStrategy { get; set; } = QueryStrategy.Normal;
        /// <summary>
        /// Copied into every ExCoreInfo snapshot and used as the level for the cleanup trace
        /// message.
        /// </summary>
        public string LoggingLevel { get; set; } = "TRACE";

        /// <summary>
        /// Set only by ad_UpdateCompleted once an asynchronous update started by CheckForUpdates
        /// finishes.
        /// </summary>
        public bool IsUpdateComplete = false;


        private GlobalPM()
        {
            StartUpTime = DateTime.Now;
            CurrencySymbol = NumberFormatInfo.CurrentInfo.CurrencySymbol;
            // Starts empty so that GetLanguagePackForForm loads the labels on its first call.
            Forms = new List<Form>();
            // Computed once here, so the version reported in ExCoreInfo does not change during the
            // run even if an update is downloaded.
            ProductVersion = GetProductVersion();
            EmployeePermissions = new List<string>();
        }

        public List<Form> Forms { get; set; }
        public bool UseNonEnglishLang { get; set; }

        /// <summary>
        /// Returns the label set for one form, loading all forms for the language on first use and
        /// reusing that list afterwards. A reload happens when Forms is null, empty or starts with
        /// a null entry, or when getFresh is true. The name match uses string.Equals, which is
        /// exact and case-sensitive, and the method returns null when no form matches.
        /// </summary>
        internal Form GetLanguagePackForForm(CultureInfo lang, string formName,
            ILoggingService logger, bool getFresh = false)
        {
            if (Forms?.FirstOrDefault() == null || getFresh)
            {
                // The lang argument is used only when a load happens; a later call with a
                // different culture gets the cached forms unless getFresh is true.
                Forms = LanguageService.GetLanguageLabels(lang.Name, logger, ExCoreInfo);
            }

            return Forms.FirstOrDefault(i => i.Name.Equals(formName));
        }

        public CompanyLabel CompanyLabel { get; set; }

        public PersistenceManager PersistenceManager { get; set; }

        public Employee Employee { get; internal set; }
        public Workstation Workstation { get; internal set; }
        public CompanyInfo CompanyInfo { get; internal set; }
        public InvGroup InvGroup { get; internal set; }
        public string OperatingVersion { get; internal set; }
        
        /// <summary>
        /// Builds a standard currency format string from the company's cost precision; for example,
        /// 4 decimal places gives "C4". With no CompanyInfo the result is "C", which falls back to
        /// the current culture's default currency digits.
        /// </summary>
        public string CostFormatString
        {
            get => $"C{CompanyInfo?.CostDecimalPlaces}";
        }

        public Icon Icon { get; set; }

        public bool IsLoggedIn { get; internal set; }

        /// <summary>
        /// Each read can try to reconnect: when the "default" data source key is not Normal, it
        /// calls Connect, logs any failure, and then reports PersistenceManager.IsConnected. A null
        /// PersistenceManager gives false without any attempt.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (Instance.PersistenceManager == null) return false;
                bool rezult = Instance.PersistenceManager.CheckDataSourceKey("default") == DataSourceKeyStatus.Normal;
                if (!rezult)
                {
                    try
                    {
                        PersistenceManager.Connect();
                    }
                    catch (Exception ex)
                    {
                        LoggingService.Instance.LogException(ex, Instance.ExCoreInfo);
                    }

                    // Read after the attempt whether or not Connect threw, so a failed connect
                    // still returns the manager's current state instead of throwing.
                    rezult = PersistenceManager.IsConnected;
                }

                return rezult;
            }
        }

        /// <summary>
        /// Returns a progress message, or null when the reconnect throws. The message does not say
        /// whether the reconnect succeeded, because the connection is not checked again after
        /// Connect.
        /// </summary>
        public string CheckIsConnected()
        {
            string message = $@"Checking PM Connection";
            if (!Instance.ConnectedToPM())
            {
                message += Environment.NewLine + @"Server not connected.";
                try
                {
                    message += Environment.NewLine + @"Attempting to reconnect.";
                    Instance.PersistenceManager.Connect();
                }
                catch (Exception e)
                {
                    LoggingService.Instance.LogException(e, Instance.ExCoreInfo);
                    return null;
                }
            }

            return message;
        }

        public bool AllowWOM { get; internal set; }


        /// <summary>
        /// These read-only shortcuts fall back to 0 or an empty string while the matching entity is
        /// not yet set, so callers can use them before login.
        /// </summary>
        public long CompanyCode => CompanyInfo?.CompanyCode ?? 0;

        public string CompanyName => CompanyInfo?.CompanyName ?? string.Empty;

        public long InvGroupId => InvGroup?.InvGroupId ?? 0;
        public string InvGroupName => InvGroup?.DisplayName ?? string.Empty;


        public string WorkstationName => Workstation?.WorkstationName ?? string.Empty;

        public string Username => Employee?.UserName ?? string.Empty;

        public string UserLayoutsDirectory { get; internal set; }
        public bool UserIsInactive { get; set; }

        public string NetworkState { get; internal set; }

        public int LicenseCompanyId { get; set; }

        /// <summary>
        /// Returns the stored strategy only; unlike CheckQueryStrategy it does not touch the
        /// connection.
        /// </summary>
        internal QueryStrategy GetQueryStrategy()
        {
            return ActiveQueryStrategy;
        }

        /// <summary>
        /// Tries to reconnect when the "default" data source key is not Normal, then chooses
        /// DataSourceThenCache only if NetworkIsOk approves the current NetworkState. A null
        /// PersistenceManager, or any exception from the check or the connect, gives Normal, and
        /// exceptions are logged rather than rethrown.
        /// </summary>
        public QueryStrategy CheckQueryStrategy()
        {
            try
            {
                if (Instance.PersistenceManager == null)
                {
                    return QueryStrategy.Normal;
                }

                bool connected =
                    Instance.PersistenceManager.CheckDataSourceKey("default") == DataSourceKeyStatus.Normal;
                if (!connected)
                {
                    Instance.PersistenceManager.Connect();
                }

                return Instance.NetworkIsOk() ? QueryStrategy.DataSourceThenCache : QueryStrategy.Normal;
            }
            catch (PersistenceServerException ex)
            {
                LoggingService.Instance.LogException(ex, Instance.ExCoreInfo);
            }
            catch (Exception e)
            {
                LoggingService.Instance.LogException(e, Instance.ExCoreInfo);
            }

            return QueryStrategy.Normal;
        }

        public bool IsLAN { get; set; }

        /// <summary>
        /// Maps the NetworkState text to a yes or no: "ONLINE" is true, "LAN ONLY" defers to IsLAN,
        /// and "OFFLINE", null or any other value is false. The labels are compared exactly, so a
        /// change in case or spacing falls through to false.
        /// </summary>
        public bool NetworkIsOk()
        {
            switch (Instance.NetworkState)
            {
                case "ONLINE":
                    {
                        return true;
                    }
                case "LAN ONLY":
                    {
                        return Instance.IsLAN;
                    }
                case "OFFLINE":
                    {
                        return false;
                    }
            }

            return false;
        }

        /// <summary>
        /// Saves everything pending in the PersistenceManager through SaveChanges with up to three
        /// retries. A failed connect is only logged, and the save is still attempted. The wrapper
        /// is always returned; SaveResult stays unset if the save throws.
        /// </summary>
        public SaveResultWrapper SaveEntitiesSafely(ILoggingService logger, string loggingLevel)
        {
            logger.LogInfo($"Entering {nameof(SaveEntitiesSafely)}", loggingLevel);
            var srw = new SaveResultWrapper();
            if (!Instance.PersistenceManager.IsConnected)
            {
                try
                {
                    Instance.PersistenceManager.Connect();
                    logger.LogInfo("Persistence Manager is Connected", loggingLevel);
                }
                catch (PersistenceServerException perEx)
                {
                    logger.LogInfo("Persistence Manager Connection Failed", loggingLevel);
                    logger.LogException(perEx, Instance.ExCoreInfo);
                }
                catch (Exception e)
                {
                    logger.LogInfo("Persistence Manager Connection Failed", loggingLevel);
                    logger.LogException(e, Instance.ExCoreInfo);
                }
            }

            try
            {
                srw.SaveResult = Instance.SaveChanges(3);
            }
            catch (PersistenceManagerSaveException perEx)
            {
                // ConnectionLostDurringSave is set only when the operating system reports no
                // network interface at all; a server-side failure on a working network leaves it
                // false.
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    srw.ConnectionLostDurringSave = true;
                }

                // This logging call reads CompanyInfo, Workstation and Employee directly, so all
                // three need to be set when a save can fail.
                logger.LogException(perEx, loggingLevel, Instance.CompanyInfo.CompanyName,
                    Instance.Workstation.WorkstationName, Instance.Employee.UserName, true,
                    Instance.CompanyInfo.CompanyName + @" HeadOffice 2.5 Exception",
                    $"Exception:{perEx.Message} " + $"\r\n StackTrace{perEx.StackTrace}",
                    string.Empty, string.Empty);
                // RejectChanges is called on the whole PersistenceManager, so every pending change
                // held there is discarded, not only the ones this caller meant to save.
                Instance.PersistenceManager.RejectChanges();
                logger.LogInfo($"Save failed Rejecting changes, Exception: {perEx.Message}.", loggingLevel);
            }

            return srw;
        }

        /// <summary>
        /// Saves only a chosen list of entities. Detached ones are attached first; the list is then
        /// reduced to one entity per PrimaryKey, keeping the first seen, then to those in the Added
        /// or Modified state, then to non-null entities that are not null entities. For example,
        /// five entities where two share a key and one is Unchanged leave three to save. Connection
        /// handling and the failure path match SaveEntitiesSafely.
        /// </summary>
        public SaveResultWrapper SaveEntitesSafely(EntityList<Entity> entites, ILoggingService logger,
            string loggingLevel)
        {
            logger.LogInfo($"Entering {nameof(SaveEntitiesSafely)}", loggingLevel);
            var srw = new SaveResultWrapper();
            if (!Instance.PersistenceManager.IsConnected)
            {
                try
                {
                    Instance.PersistenceManager.Connect();
                    logger.LogInfo("Persistence Manager is Connected", loggingLevel);
                }
                catch (PersistenceServerException perEx)
                {
                    logger.LogInfo("Persistence Manager Connection Failed", loggingLevel);
                    logger.LogException(perEx, Instance.ExCoreInfo);
                }
                catch (Exception e)
                {
                    logger.LogInfo("Persistence Manager Connection Failed", loggingLevel);
                    logger.LogException(e, Instance.ExCoreInfo);
                }
            }

            try
            {
                // Attaching runs before the row-state filter below, so entities added here are
                // judged by whatever state they have once attached.
                foreach (var entity in entites?.ToList()?.Where(i => i?.RowState == System.Data.DataRowState.Detached))
                {
                    if (entity != null)
                        Instance.PersistenceManager.AddEntity(entity);
                }

                // This count is of the list as passed in, before duplicates and unchanged rows are
                // removed; the filtered count is logged separately below.
                logger.LogInfo($"PreSave Check, Saving: {entites.Count()} Entites", loggingLevel);
                
                var entityPrimaryKeys = entites.Select(s => s.PrimaryKey).ToList();
                var entityPkIdentifier = $"Primarykeys:";
                foreach ( var entityPK in entityPrimaryKeys)
                {
                    entityPkIdentifier += $@"{Environment.NewLine}{entityPK}";
                }
                
                // Grouping by PrimaryKey keeps only the first entity of each key, so later
                // duplicates in the list are dropped from the save.
                var entitiesToSave = entites.GroupBy(g => g.PrimaryKey).Select(s => s.FirstOrDefault()).ToList();

                var filteredEntityList = new EntityList<Entity>();

                filteredEntityList.AddRange(entitiesToSave
                    .Where(w => w.RowState == System.Data.DataRowState.Added || w.RowState == System.Data.DataRowState.Modified).ToList());
                
                var filteredEntitiesFinalList = filteredEntityList.Where(w => w != null && !w.IsNullEntity).ToList();

                logger.LogInfo($"PreSave Check, Filtered Save List Count {filteredEntitiesFinalList.Count}", loggingLevel);

                // This overload saves only the given entities rather than all pending changes in
                // the manager.
                var saveResult = Instance.PersistenceManager.SaveChanges(filteredEntitiesFinalList);

                logger.LogInfo("PostSave Check, No Exception", loggingLevel);
                srw.SaveResult = saveResult;
                logger.LogInfo("PostSave Check, SRW Updated", loggingLevel);
            }

            catch (PersistenceManagerSaveException perEx)
            {
                // On failure, builds a count of the passed-in entities per runtime type for the
                // trace log; for example, three of one type and one of another give two lines.
                var saveEntityDict = entites.GroupBy(g => g.GetType()).ToDictionary(x => x.Key, y => y.Count());
                var entityTypeIdentifier = $"Type Counts in Save List:";
                foreach (KeyValuePair<Type, int> kvp in saveEntityDict)
                {
                    entityTypeIdentifier += $@"{Environment.NewLine}{kvp.Key}: {kvp.Value}";
                }
                logger.LogTrace(entityTypeIdentifier, loggingLevel);
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    srw.ConnectionLostDurringSave = true;
                }

                logger.LogException(perEx, loggingLevel, Instance.CompanyInfo.CompanyName,
                    Instance.Workstation.WorkstationName, Instance.Employee.UserName, true,
                    Instance.CompanyInfo.CompanyName + @" HeadOffice 2.5 Exception",
                    $"Exception:{perEx.Message} " + $"\r\n StackTrace{perEx.StackTrace}",
                    string.Empty, string.Empty);
                Instance.PersistenceManager.RejectChanges();
                logger.LogInfo($"Save failed Rejecting changes, Exception: {perEx.Message}.", loggingLevel);
            }

            return srw;
        }

        /// <summary>
        /// True only when the operating system reports a network and the "default" data source key
        /// is Normal; a null PersistenceManager makes the comparison false. It does not try to
        /// reconnect.
        /// </summary>
        public bool ConnectedToPM()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() &&
                   Instance.PersistenceManager?.CheckDataSourceKey("default") == DataSourceKeyStatus.Normal;
        }

        public List<string> EmployeePermissions { get; set; }
        
        /// <summary>
        /// Replaces EmployeePermissions with the Display values fetched for the current employee,
        /// using the stored query strategy. Employee must be set before the call, since its
        /// EmployeeId is read directly.
        /// </summary>
        public void RetrieveEmployeePermissions()
        {
            var empPerms = EntityTools.GetEmployeePerms(Instance.PersistenceManager, Instance.GetQueryStrategy(), Instance.Employee.EmployeeId);

            EmployeePermissions = empPerms.Select(s => s.Display).ToList();
        }

        /// <summary>
        /// The argument is trimmed, but the stored names are not, and List.Contains matches exactly
        /// and case-sensitively. The list is empty until RetrieveEmployeePermissions has run, so
        /// every check is false before that.
        /// </summary>
        public bool EmployeeHasPermission(string permission)
        {
            return EmployeePermissions.Contains(permission.Trim());
        }

        /// <summary>
        /// Only logs the order currently set in DefaultSaveOptions; any exception is logged and
        /// swallowed.
        /// </summary>
        public void LogCurrentPersistenceOrder(ILoggingService logger, string loggingLevel)
        {
            try
            {
                var persistenceOrder = Instance.PersistenceManager.DefaultSaveOptions.PersistenceOrder;
                var logMessage = $"Current Persistence Order:";
                foreach (var pOrder in persistenceOrder)
                {
                    logMessage += $"{Environment.NewLine}Type: {pOrder}";
                }
                logger.LogTrace(logMessage, loggingLevel);
            }
            catch (Exception ex)
            {
                logger.LogException(ex, Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Besides logging it, this assigns the library's default persistence order back to
        /// DefaultSaveOptions, replacing any order set earlier by SetPersistenceOrder.
        /// </summary>
        public void LogDefaultPersistenceOrder(ILoggingService logger, string loggingLevel)
        {
            try
            {
                var persistenceOrder = Instance.PersistenceManager.DefaultSaveOptions.GetDefaultPersistenceOrder(Instance.PersistenceManager);
                Instance.PersistenceManager.DefaultSaveOptions.PersistenceOrder = persistenceOrder;
                var logMessage = $"Default Persistence Order:";
                foreach (var pOrder in persistenceOrder)
                {
                    logMessage += $"{Environment.NewLine}Type: {pOrder}";
                }

                logger.LogTrace(logMessage, loggingLevel);
            }
            catch (Exception ex)
            {
                logger.LogException(ex, Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Assigns the topologically sorted entity order as the save order. Because
        /// GetEntityRelationsTopoSort catches its own failures and returns an empty list, a failed
        /// sort leads to an empty order being assigned here rather than an exception.
        /// </summary>
        public void SetPersistenceOrder(ILoggingService logger)
        {
            try
            {
                var persistenceOrder = GetEntityRelationsTopoSort(logger);
                PersistenceManager.DefaultSaveOptions.PersistenceOrder = persistenceOrder;
            }
            catch (Exception ex)
            {
                logger.LogException(ex, ExCoreInfo);
            }
        }

        /// <summary>
        /// Computes the sort again for logging and does not change DefaultSaveOptions; the trace
        /// uses the level from a fresh ExCoreInfo snapshot.
        /// </summary>
        public void LogEntityRelationsTopoSort(ILoggingService logger)
        {
            try
            {
                var typesByOrder = GetEntityRelationsTopoSort(logger);
                var logMessage = $"Sorted Persistence Order:";
                foreach (var type in typesByOrder)
                {
                    logMessage += $"{Environment.NewLine}Type: {type}";
                }
                
                logger.LogTrace(logMessage, ExCoreInfo.LoggingLevel);
            }
            catch (Exception ex)
            {
                logger.LogException(ex, ExCoreInfo);
            }
        }

        /// <summary>
        /// Gets the entity relations and sorts them with EntityRelationsTopoSort; on any exception
        /// it logs the error and returns an empty list, never null.
        /// </summary>
        public List<Type> GetEntityRelationsTopoSort(ILoggingService logger)
        {
            var entitySortedList = new List<Type>();
            try
            {
                var entities = EntityRelation.GetEntityRelations();
                entitySortedList = EntityRelationsTopoSort.Sort(entities).ToList();
            }
            catch (Exception ex)
            {
                logger.LogException(ex, ExCoreInfo);
            }

            return entitySortedList;
        }

        /// <summary>
        /// Returns true once an update is found, even when starting the download then fails with a
        /// download or trust error. It returns false when updates are not allowed, the app is not
        /// network deployed, no update exists, or the check itself throws. A found update is
        /// downloaded asynchronously: progress and completion come through the handlers below, and
        /// the method returns before the download ends.
        /// </summary>
        public bool CheckForUpdates(bool allowUpdate, string companyName, string workstationName, string userName,
            ILoggingService logger, string loggingLevel)
        {
            logger.LogInfo("Starting Check For Updates", loggingLevel);
            if (allowUpdate)
            {
                logger.LogInfo("Checking For Updates", loggingLevel);
                UpdateCheckInfo info = null;
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;

                    try
                    {
                        // Before the check, a persisted, unrestricted trust for the updated
                        // application identity is added to the user's application trusts, so the
                        // update can run without a trust prompt.
                        ApplicationIdentity CurrentClientDeploymentIdentity =
                            new ApplicationIdentity(ad.UpdatedApplicationFullName);
                        PermissionSet PermissionSetForUpdateApplication = new PermissionSet(PermissionState.Unrestricted);

                        ApplicationTrust trust = new ApplicationTrust(CurrentClientDeploymentIdentity)
                        {
                            DefaultGrantSet = new PolicyStatement(PermissionSetForUpdateApplication),
                            IsApplicationTrustedToRun = true,
                            Persist = true
                        };

                        System.Security.Policy.ApplicationSecurityManager.UserApplicationTrusts.Add(trust);

                        info = ad.CheckForDetailedUpdate();

                        if (info.UpdateAvailable)
                        {
                            var updateFoundMsg =
                                @"Update Found. The update will be installed the next time the program is launched." +
                                $@"{Environment.NewLine}Current Version: {ad.CurrentVersion}" +
                                $@"{Environment.NewLine}Update Version: {info.AvailableVersion}";
                            logger.LogInfo(updateFoundMsg, loggingLevel);
                            try
                            {
                                logger.LogInfo("Downloading Update", loggingLevel);
                                // Handlers are attached before UpdateAsync starts so that no
                                // progress or completion event is missed; they fill the Update*
                                // properties and IsUpdateComplete.
                                ad.UpdateProgressChanged += new DeploymentProgressChangedEventHandler(ad_UpdateProgressChanged);
                                ad.UpdateCompleted += new AsyncCompletedEventHandler(ad_UpdateCompleted);
                                Update_CurrentVersion = ad.CurrentVersion;
                                Update_UpdatedVersion = info.AvailableVersion;
                                // UpdateAsync only starts the download, so true here means an
                                // update is available and underway, not that it is installed.
                                ad.UpdateAsync();
                                return true;
                            }
                            catch (DeploymentDownloadException dde)
                            {
                                // Failures while starting the download cancel it and are logged at
                                // info level, and the method still returns true because an update
                                // was found.
                                ad.UpdateAsyncCancel();
                                var programUpdateMsg =
                                    "Cannot install the latest version of the application. " +
                                    "\n\nPlease check your network connection, or try again later. Error: " + dde.Message;
                                logger.LogInfo("ProgramUpdate - " + programUpdateMsg, loggingLevel);
                                return true;
                                    
                            }
                            catch (TrustNotGrantedException tnge)
                            {
                                ad.UpdateAsyncCancel();
                                var programUpdateMsg =
                                    @"User does not have permission to install this update. Error: " + tnge.Message;
                                logger.LogInfo("ProgramUpdate - " + programUpdateMsg, loggingLevel);
                                return true;
                            }
                        }
                        else
                        {
                            logger.LogInfo("No Update Found.", loggingLevel);
                            return false;
                        }
                    }
                    catch (DeploymentDownloadException dde)
                    {
                        var updateMsg =
                            "The new version of the application cannot be downloaded at this time. " +
                            "\n\nPlease check your network connection, or try again later. Error: " + dde.Message;
                        // The outer handlers log each exception with the caller's company,
                        // workstation and user names and return false; the message texts built
                        // just above are not passed to the logger.
                        logger.LogException(dde, loggingLevel, companyName, workstationName, userName, false,
                            "", "", "", "");
                        return false;
                    }
                    catch (InvalidDeploymentException ide)
                    {
                        var updateMsg =
                            "Cannot check for a new version of the application. The ClickOnce deployment is corrupt." +
                            " Please redeploy the application and try again." + " Error: " + ide.Message;
                        logger.LogException(ide, loggingLevel, companyName, workstationName, userName, false,
                            "", "", "", "");
                        return false;
                    }
                    catch (InvalidOperationException ioe)
                    {
                        var updateMsg = @"This application cannot be updated. It is likely not a ClickOnce application. Error: " + ioe.Message;
                        logger.LogException(ioe, loggingLevel, companyName, workstationName, userName, false,
                            "", "", "", "");
                        return false;
                    }
                    catch (Exception e)
                    {
                        var updateMsg =
                            @"This application cannot be updated. Unexpected error found. Error Type: " +
                            e.GetType()?.ToString() + ". Error Message: " + e.Message;
                        logger.LogException(e, loggingLevel, companyName, workstationName, userName, false,
                            "", "", "", "");
                        return false;
                    }
                }
                else
                {
                    logger.LogInfo("Application is not Network Deployed. Cannot Update.", loggingLevel);
                    return false;
                }
            }
            else
            {
                logger.LogInfo("Company is not eligable for updates.", loggingLevel);
                return false;
            }
        }

        /// <summary>
        /// Compares the installed version with the version found in the deployment manifest at
        /// UpdateLocation, without installing anything. The downloadUpdate flag is not read. It
        /// returns Success when the two differ and Failed otherwise, and always Failed when updates
        /// are not allowed.
        /// </summary>
        public CheckUpdateResultEnum CheckForUpdateOnly(bool allowUpdate, string companyName, string workstationName,
            string userName, bool downloadUpdate, ILoggingService logger, string loggingLevel)
        {
            logger.LogInfo("Starting Check For Updates Only", loggingLevel);
            if (allowUpdate)
            {
                var info = new CustomUpdateCheckInfo();
                logger.LogInfo("Checking For Updates", loggingLevel);

                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    var currentVersion = ApplicationDeployment.CurrentDeployment.CurrentVersion;
                    var updateUri = ApplicationDeployment.CurrentDeployment.UpdateLocation;


                    if (updateUri != null)
                    {
                        // The manifest is read directly from the update location URI, with DTD
                        // processing ignored, and the whole document is written to the log.
                        using (XmlTextReader reader = new XmlTextReader(updateUri.AbsoluteUri))
                        {
                            reader.DtdProcessing = DtdProcessing.Ignore;
                            XDocument xDoc = XDocument.Load(reader);
                            

                            var docValue = xDoc.ToString();
                            logger.LogInfo("Update XML: " + docValue, loggingLevel);
                            // Takes the version attribute of the first element named
                            // assemblyIdentity in any namespace; when none is found the value is
                            // an empty string.
                            var updateNewest = xDoc.Descendants()?.FirstOrDefault(n => n.Name.LocalName == "assemblyIdentity")?.Attribute("version")?.Value ?? string.Empty;

                            logger.LogInfo("Update version: " + updateNewest, loggingLevel);
                            
                            info.NewestVersion = updateNewest;
                            info.IsUpdateAvailable = (currentVersion?.ToString() ?? string.Empty) != updateNewest;
                        }
                    }
                }

                return info.IsUpdateAvailable ? CheckUpdateResultEnum.Success : CheckUpdateResultEnum.Failed;
            }
            else
            {
                logger.LogInfo("Company is not eligable for updates.", loggingLevel);
                return CheckUpdateResultEnum.Failed;
            }
        }
        
        
        public int UpdatePercentageComplete { get; set; }
        
        public long UpdateBytesTotal { get; set; }
        
        public long UpdateBytesComplete { get; set; }

        public Version Update_CurrentVersion { get; set; }

        public Version Update_UpdatedVersion { get; set; }

        /// <summary>
        /// Runs on each progress event from UpdateAsync, so readers of these properties see the
        /// latest percentage and byte counts of the download.
        /// </summary>
        private void ad_UpdateProgressChanged(object sender, DeploymentProgressChangedEventArgs e)
        {
            UpdatePercentageComplete = e.ProgressPercentage;
            UpdateBytesTotal = e.BytesTotal;
            UpdateBytesComplete = e.BytesCompleted;
        }

        private void ad_UpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // True only for a download that ended with no error and was not cancelled; a failed or
            // cancelled update leaves it false.
            IsUpdateComplete = e.Error == null && !e.Cancelled;
        }

        

        public string ProductVersion { get; set; }

        /// <summary>
        /// Each read builds a new snapshot of the current session state, so a value held by a
        /// caller does not follow later changes to Employee, CompanyInfo or the other members.
        /// </summary>
        public ExCoreInfo ExCoreInfo
        {
            get
            {
                var exCoreInfo = new ExCoreInfo()
                {
                    Company = CompanyInfo,
                    InvGroup = InvGroup,
                    Workstation = Workstation,
                    Employee = Employee,
                    LoggingLevel = LoggingLevel,
                    ClickUpApiKey = string.Empty,
                    ClickUpListHO_Ex_List_Id = string.Empty,
                    ProgramName = "Head Office 2.5",
                    CostFormatString = CostFormatString, 
                    ProductVersion = ProductVersion
                };

                return exCoreInfo;
            }
        }

        // Helper methods

        internal SaveResult SaveChanges(int attemptCount = 3)
        {
            SaveResult saveResult = null;
            var logMessage = $@"Entering GlobalPM.Instance.SaveChanges()";
            try
            {
                if (!Instance.ConnectedToPM())
                {
                    logMessage += Environment.NewLine + @"Server not connected.";
                    try
                    {
                        logMessage += Environment.NewLine + @"Attempting to reconnect.";
                        Instance.PersistenceManager.Connect();
                    }
                    catch (Exception e)
                    {
                        LoggingService.Instance.LogException(e, Instance.ExCoreInfo);
                        return null;
                    }
                }

                // When no exception is thrown, the outcome and any exception held in the result
                // are added to the log message before it is written.
                saveResult = Instance.PersistenceManager.SaveChanges();
                logMessage += $@"{Environment.NewLine}SaveResult.SaveOperation: {saveResult?.SaveOperation}";
                if (saveResult?.Exception != null)
                {
                    logMessage += $@"{Environment.NewLine}Exception: {saveResult.Exception}";
                }
                LoggingService.Instance.LogInfo(logMessage, Instance.ExCoreInfo.LoggingLevel);

                return saveResult;
            }
            catch (PersistenceManagerSaveException ex)
            {
                saveResult = ex.SaveResult;
                LoggingService.Instance.LogException(ex, Instance.ExCoreInfo, true);

                if (IsConnectionException(ex) && attemptCount > 0)
                {
                    return SaveChanges(attemptCount - 1);
                }
            }

            return saveResult;
        }

        private string GetProductVersion()
        {
            string productVersion = string.Empty;
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                var deployment = ApplicationDeployment.CurrentDeployment;
                productVersion = deployment.CurrentVersion.ToString();
                string mageFilePath = deployment.UpdateLocation.OriginalString;
                if (mageFilePath.Contains("-ALPHA"))
                    productVersion += " ALPHA";
                if (mageFilePath.Contains("-BETA"))
                    productVersion += " BETA";
            }
            else
            {
                System.Reflection.Assembly CurAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(CurAssembly.Location);
                productVersion = fvi.ProductVersion;
            }

            return productVersion;
        }

        /// <summary>
        /// Treats a failure as connection-related only by substring match on two message texts,
        /// which decides whether SaveChanges retries; other wording or a localized message is not
        /// matched.
        /// </summary>
        private bool IsConnectionException(Exception ex)
        {
            string message = ex.Message;
            if (message.Contains("There was no endpoint listening at"))
            {
                return true;
            }
            else if (message.Contains("The request was aborted"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Connects only when the PersistenceManager reports it is not connected, then returns
        /// whether the "default" data source key is Normal. With a null PersistenceManager, no
        /// connect is tried and the result is false. Any exception is logged and gives false.
        /// </summary>
        internal bool CheckDbConnectivity()
        {
            try
            {
                using (var con = new viewCheckServerConnectionService())
                {
                    if (Instance.PersistenceManager?.IsConnected == false)
                    {
                        Instance.PersistenceManager.Connect();
                    }

                    var result = Instance.PersistenceManager?.CheckDataSourceKey("default");

                    return result == DataSourceKeyStatus.Normal;
                }
            }
            catch (Exception e)
            {
               LoggingService.Instance.LogException(e, Instance.ExCoreInfo);
               return false;
            }
        }

        /// <summary>
        /// Queries InvStoreQty with CacheOnly, so only entities already held locally are fetched
        /// and passed to RemoveEntities; the data source is not queried.
        /// </summary>
        public void RemoveQuantitiesFromCache()
        {
            try
            {
                EntityList<InvStoreQty> invStoreQty = PersistenceManager.GetEntities<InvStoreQty>(QueryStrategy.CacheOnly);
                PersistenceManager.RemoveEntities(invStoreQty);
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, Instance.ExCoreInfo);
            }
        }
    
        public void BeginCheckpoint()
        {
            Instance.PersistenceManager.BeginCheckpoint();
        }

        /// <summary>
        /// Rolls back only when a checkpoint is open, so it can be called without a matching
        /// BeginCheckpoint.
        /// </summary>
        public void RollbackCheckpoint()
        {
            if (Instance.PersistenceManager.IsCheckpointing)
            {
                Instance.PersistenceManager.RollbackCheckpoint();
            }
        }

        /// <summary>
        /// Removes the cached entities of each listed type, then clears the PersistenceManager's
        /// QueryCache. Types not listed here stay in the cache.
        /// </summary>
        public void ClearLocalCache()
        {
            ClearLocalCache_EntityType<viewQuickBooksCustomerAr>();
            ClearLocalCache_EntityType<viewQuickBooksCustomerArSalesOrder>();
            ClearLocalCache_EntityType<viewQuickBooksCustomerArVoids>();
            ClearLocalCache_EntityType<viewQuickBooksStoreDailySummary>();
            ClearLocalCache_EntityType<viewQuickBooksTender>();
            ClearLocalCache_EntityType<viewQuickBooksTransaction>();
            ClearLocalCache_EntityType<viewQuickBooksReceiving>();
            ClearLocalCache_EntityType<viewCustomerPrimaryDetail>();
            ClearLocalCache_EntityType<QB_SyncHistory>();
            ClearLocalCache_EntityType<QB_ErrorLog>();
            ClearLocalCache_EntityType<QB_VendorMaster>();
            ClearLocalCache_EntityType<viewQuickBooksReceivingPayment>();
            ClearLocalCache_EntityType<viewQuickBooksUnpaidInvoice>();
            Instance.PersistenceManager.QueryCache.Clear();
            GC.Collect();
        }

        /// <summary>
        /// The CacheOnly query gathers just the entities of type T already held locally, which are
        /// then handed to RemoveEntities.
        /// </summary>
        private void ClearLocalCache_EntityType<T>() where T: Entity
        {
            EntityList<T> entityList = PersistenceManager.GetEntities<T>(QueryStrategy.CacheOnly);
            PersistenceManager.RemoveEntities(entityList);
        }
        
        /// <summary>
        /// Logs the process's private memory in megabytes by dividing the byte count by 1048576;
        /// for example, 524288000 bytes is written as "500.00".
        /// </summary>
        public void LogMemoryUsage()
        {
            using (var proc = System.Diagnostics.Process.GetCurrentProcess())
            {
                long bytes = proc.PrivateMemorySize64;
                var megaBytes = (bytes / 1048576.0);
                var logMessage = $"Memory Usage MB - {megaBytes:F2}";
                WriteMemoryUsageLog(logMessage);
            }
        }

        /// <summary>
        /// Each write first deletes expired memory logs, then appends one line, prefixed with the
        /// current local time, to that day's file. The file name is "Memory" followed by
        /// year-month-day without zero padding, then the shared suffix, so the cleanup pattern
        /// matches it. Failures are logged rather than thrown.
        /// </summary>
        public void WriteMemoryUsageLog(string Message)
        {
            try
            {
                CleanupOldMemoryLogs();
                string dateText = DateTime.Today.Year.ToString() + "-" + DateTime.Today.Month.ToString() + "-" +
                                  DateTime.Today.Day.ToString();
                string folderPath = _folderPathMemory;

                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }

                using (System.IO.StreamWriter writer =
                    System.IO.File.AppendText(folderPath + "Memory" + dateText + _fileNameEnd))
                {
                    writer.WriteLine(DateTime.Now.ToString() + " - " + Message);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, ExCoreInfo);
            }
        }

        /// <summary>
        /// Deletes memory logs whose last write time plus the LogMemoryMaxDays setting is not later
        /// than now. For example, with 7 days, a file last written 8 days ago is deleted and one
        /// written 6 days ago is kept. The trace line is written only when at least one file was
        /// deleted, and any exception during cleanup is ignored, so a memory log write can still go
        /// ahead.
        /// </summary>
        public void CleanupOldMemoryLogs()
        {
            try
            {
                var filesDeleted = 0;
                string folderPath = _folderPathMemory;
                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }

                string[] files =
                    System.IO.Directory.GetFiles(folderPath, "Memory*" + _fileNameEnd,
                        System.IO.SearchOption.TopDirectoryOnly);

                foreach (var file in files)
                {
                    var logFile = new System.IO.FileInfo(file);
                    var now = DateTime.Now;
                    var lastWrite = logFile.LastWriteTime;
                    var lastWritePlusRetention =
                        lastWrite.AddDays(RT_QBOnlineLink.Properties.Settings.Default.LogMemoryMaxDays);

                    // A positive compare means the retention period has not yet run out, so the
                    // file is kept.
                    if (DateTime.Compare(lastWritePlusRetention, now) > 0)
                        continue;

                    logFile.Delete();
                    filesDeleted++;
                }

                if (filesDeleted > 0)
                {
                    LoggingService.Instance.LogTrace($"Cleaned Up {filesDeleted} Old Log Files", LoggingLevel);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counts the cached entities of each type in the default persistence order, without
        /// querying the data source. If anything throws, the counts gathered so far plus the
        /// exception message are still logged, because the trace call runs after the catch.
        /// </summary>
        public void GetEntityCountsByType()
        {
            var logMessage = $"Entity Counts By Type:";
            try
            {
                var entityRelationTypesInOrder = Instance.PersistenceManager.DefaultSaveOptions.GetDefaultPersistenceOrder(Instance.PersistenceManager);
                foreach (var type in entityRelationTypesInOrder)
                {
                    var entities = PersistenceManager.GetEntities(type, QueryStrategy.CacheOnly);
                    var entityCount = entities?.Count() ?? 0;
                    logMessage += $@"{Environment.NewLine}{type} - {entityCount}";
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, Instance.ExCoreInfo);
                logMessage = logMessage + $@"{Environment.NewLine}Exception: {ex.Message}";
            }
            LoggingService.Instance.LogTrace(logMessage, Instance.ExCoreInfo.LoggingLevel);
        }
    }
}
