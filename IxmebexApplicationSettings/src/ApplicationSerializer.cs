/*
 * Holds the application's named groups of name/value settings, builds their built-in defaults, and
 * loads, merges and writes them as an XML file through XmlSerializer. Open returns one cached
 * instance per process. On first use or a forced reload, Create works out the file path and
 * deserialises the file if it exists. It then builds a fresh defaults instance, copies across any
 * property the file lacks, and moves stored values that still equal an earlier default onto the
 * new default. When anything changed, or when no file could be loaded, the result goes back to
 * disk through Save, which first strips properties not marked for serialisation. The code that
 * touches the cached instance or the file takes one shared write lock, and InitialisePaths must
 * set the path fields before any Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Xml.Serialization;
using Ixmebex.Helpers;

namespace Ixmebex.ApplicationSettings
{
  #region SETTINGCLASSES
  /// <summary>
  /// The application settings, written to and read from the settings file by an XmlSerializer.
  /// </summary>
  public class ApplicationSerializer
  {
    /// <summary>
    /// Shared by Open, Create, CreateIfNotFound and Save, each of which takes the write side
    /// through EnterWrite; disposing the returned object at the end of the using block releases it.
    /// Nested paths such as Open calling Create, and Create calling Save, enter it again on the
    /// same thread.
    /// </summary>
    private static LevelledReaderWriterLockSlim m_ApplicationSerializerLock = new LevelledReaderWriterLockSlim(1.0D, "m_ApplicationSerializerLock");

    #region Paths
    /// <summary>
    /// InitialisePaths joins this name onto folder to form fullPath, so changing it moves where
    /// settings are both read and written.
    /// </summary>
    private static string fileName = "ApplicationSettings.xml";
    /// <summary>
    /// Empty until InitialisePaths runs. Save uses folder and fullPath exactly as they stand, so
    /// InitialisePaths must run first; Create and CreateIfNotFound call it before any save they
    /// trigger.
    /// </summary>
    private static string folder = string.Empty;
    private static string fullPath = string.Empty;

    /// <summary>
    /// Each default folder is a relative path with a leading backslash; the matching setting
    /// descriptions say whether it is relative to the public documents or the common application
    /// data folder. These are static but not readonly, and each string is concatenated once from
    /// ProductSettings.InstallName when the type initialises.
    /// </summary>
    public static string DefaultCasiusDataFilesPath = "\\Ixmebex\\" + ProductSettings.InstallName + "\\System\\CASIUS Data Files";
    public static string DefaultPerfLogsFolder = "\\Ixmebex\\" + ProductSettings.InstallName + "\\System\\PerfLogs";
    public static string DefaultDRLogsFolder = "\\Ixmebex\\" + ProductSettings.InstallName + "\\System\\DualRedundant\\Logs";
    public static string DefaultJobsFolder = "\\Ixmebex\\" + ProductSettings.InstallName + "\\Jobs";
    public static string DefaultConfigFolder = "\\Ixmebex\\" + ProductSettings.InstallName + "\\System\\Config";
    public static string DefaultArchivesFolder = "\\Ixmebex\\" + ProductSettings.InstallName + "\\Archives";
    public static string DefaultSoundSpeedProfilesFolder = "\\Ixmebex\\" + ProductSettings.InstallName + "\\Library\\Environment\\Sound Speed Profiles";
    #endregion 

    /// <summary>
    /// XmlSerializer needs this parameterless constructor to rebuild an instance from the file,
    /// after which it fills Settings from the XML; Settings starts as an empty list.
    /// </summary>
    public ApplicationSerializer()
    {
    }
    /// <summary>
    /// Builds the default settings, optionally saving them to the xml file
    /// </summary>
    /// <param name="bSave"></param>
    public ApplicationSerializer( bool bSave )
    {
      // Each group is built as a fresh list and passed to the list overload of AddSettingsData,
      // which on this new instance creates the group and keeps that list object as its Properties.
      // Judging by how the single-property overload reads them back, each PropertySetting takes a
      // name, a description, a default value as text, a list of earlier default values or null,
      // and a flag saying whether Save writes it.
      List<PropertySetting>     OptionSettings = new List<PropertySetting>();
      // Groups are added to Settings in the order declared here, and a newly written file lists
      // groups and properties in that same order.
      OptionSettings.Add(new PropertySetting("AllowCommsViewersToStayOpenForever", "To save system resources the CommsViewer is automatically closed after a period of approx.10 minutes. This behaviour can be switched off for special cases such as Systems Test by modifying the value of this property setting to true. NOTE: LEAVE AS DEFAULT ON CUSTOMER SYSTEMS", "false", null, true));    // Version 1   

      AddSettingsData("Behavior", OptionSettings);

      List<PropertySetting> SystemSettings = new List<PropertySetting>();
      // Every default value here is a string, including numbers and booleans, so the code that
      // reads a setting does its own parsing and a default such as "2.0" must stay in a form those
      // readers accept.
      SystemSettings.Add( new PropertySetting( "UpdatePCSystemTimeIntervalMinutes","Interval between PC System Time Updates - or 0 to disable", "60", null, true));    // Version 1      
      SystemSettings.Add(new PropertySetting("MaximumTimeOffsetAcceptanceThresholdMs", "Maximum time offset difference between PCInstrument time and another instrument time for a PTP update to be accepted", "2.0", null, true));    // Version 1       
      SystemSettings.Add(new PropertySetting("PercentOutsideProximityThreshold", "Threshold for setting the Acceptable number of fix point ranges to other fix points, in the Average Fix Tool", "50", null, true));    // Version 1       
      AddSettingsData("System", SystemSettings);

      List<PropertySetting> PathSettings = new List<PropertySetting>();
      // These first path defaults reuse the static Default fields above, so editing one of those
      // fields changes both this default and any other code that reads the field directly; the
      // later path entries build their strings inline.
      PathSettings.Add(new PropertySetting("CasiusDataFilesPath", "This property setting defines the folder in which the Casius data files are stored. This path is relative to the public documents folder.", DefaultCasiusDataFilesPath, null, true));    // Version 1    
      PathSettings.Add(new PropertySetting("PerfLogs", "This property setting defines the folder in which the system performance logs are stored. This path is relative to the public documents folder.", DefaultPerfLogsFolder, null, true));    // Version 1  
      PathSettings.Add(new PropertySetting("DRLogs", "This property setting defines the folder in which the dual redundant logs are stored. This path is relative to the public documents folder.", DefaultDRLogsFolder, null, true));    // Version 1  
      PathSettings.Add(new PropertySetting("JobFolder", "This property setting defines the folder in which the job files are stored. This path is relative to the common application data folder.", DefaultJobsFolder, null, true));    // Version 1
      PathSettings.Add(new PropertySetting("ConfigFolder", "This property setting defines the folder in which the job files are stored. This path is relative to the common application data folder.", DefaultConfigFolder, null, true));    // Version 1      
      PathSettings.Add(new PropertySetting("ArchiveFolder", "This property setting defines the folder in which the job files are stored. This path is relative to the public documents folder.", DefaultArchivesFolder, null, true));    // Version 1
      PathSettings.Add(new PropertySetting("Documentation", "This property setting defines the folder in which the job files are stored. This path is relative to the common application data folder.", "\\Ixmebex\\" + ProductSettings.InstallName + "\\Documentation\\Manuals", null, true));    // Version 1
      PathSettings.Add(new PropertySetting("TrainingVideos", "This property setting defines the folder in which the training videos are stored. This path is relative to the common application data folder.", "\\Ixmebex\\" + ProductSettings.InstallName + "\\TrainingVideos", null, true));    // Version 1      
      PathSettings.Add(new PropertySetting("Shapes", "This property setting defines the folder in which the job files are stored. This path is relative to the public documents folder.", "\\Ixmebex\\" + ProductSettings.InstallName + "\\Library\\UI\\Shapes", null, true));    // Version 1
      PathSettings.Add(new PropertySetting("Backdrops", "This property setting defines the folder in which the job files are stored. This path is relative to the public documents folder.", "\\Ixmebex\\" + ProductSettings.InstallName + "\\Library\\UI\\Backdrops", null, true));    // Version 1      
      PathSettings.Add(new PropertySetting("SoundSpeedProfiles", "This property setting defines the folder in which the job files are stored. This path is relative to the public documents folder.", "\\Ixmebex\\" + ProductSettings.InstallName + "\\Library\\Environment\\Sound Speed Profiles", null, true));    // Version 1
      AddSettingsData("Paths", PathSettings);

      // These spans become defaults through their Ticks value as decimal text, at 10,000,000 ticks
      // per second: 30 seconds is 300,000,000 ticks, 1 minute 600,000,000, 10 minutes
      // 6,000,000,000 and 24 hours 864,000,000,000.
      TimeSpan tsDiskSpaceCheckPeriod = new TimeSpan( 0, 0, 30 );
      TimeSpan tsDiskSpaceMinIntervalPeriod = new TimeSpan( 0, 1, 0 );
      TimeSpan tsDiskSpaceMaxIntervalPeriod = new TimeSpan( 0, 10, 0 );
      TimeSpan tsHouseKeepingMaxIntervalPeriod = new TimeSpan( 24, 0, 0 );

      // 1 hour is 36,000,000,000 ticks, 7 days 6,048,000,000,000 and 8 days 6,912,000,000,000. The
      // 24-hour span above is used only as an earlier default value in a previous-value list
      // below.
      TimeSpan tsFilePeriod = new TimeSpan( 1, 0, 0 );
      TimeSpan tsFileOfflinePeriod = new TimeSpan( 7, 0, 0, 0 );
      TimeSpan tsOfflineFilePeriod = new TimeSpan( 8, 0, 0, 0 );

      List<PropertySetting> LoggerSettings = new List<PropertySetting>();
      LoggerSettings.Add(new PropertySetting("RepositoryType", "The repository type to use when logging data.  (Enum value, MSSQLServer=1 (default), SQLite=3) ONLY change this under the advisement of a Ixmebex Developer, as this can compromise the applications logging system.", "1", null, true));    // version 1
      // This default comes from a registry and service lookup every time a defaults instance is
      // built. Its false flag means Save strips it, so it is never written to the file. Create
      // separately removes any stored Server entry whose version is below 1 before merging, so
      // this freshly computed value is added back in its place.
      LoggerSettings.Add(new PropertySetting("Server", "The MSSQLServer instance name used by the application. ONLY change this under the advisement of a Ixmebex Developer, as this can compromise the applications logging system.", GetSQLServerInstanceName(), new List<string>() { "" }, false));    // version 1
      // The log monitor check period is the 30-second span: 30 × 10,000,000 = 300,000,000 ticks,
      // written as "300000000".
      LoggerSettings.Add(new PropertySetting("LogMonitor:CheckPeriod", "The period the Logging system checks the log files.  (Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a 30 seconds period.", tsDiskSpaceCheckPeriod.Ticks.ToString(), null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("LogMonitor:Method", "The method which the logging system will use to switch to a new log file.  (Time=0 (default), Size=1, Day=2)", "0", null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("LogMonitor:Period", "The lifetime in ticks for a log file, should the selected method used to switch to a new log file be Time.(Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a 1 hour lifetime.", tsFilePeriod.Ticks.ToString(), null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("LogMonitor:Size", "The size in bytes for a log file, should the selected method used to switch to a new log file be Size.  Currently defaults to 10MB (10*1024*1024).", "10485760", null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("LogMonitor:EnforcedMax", "The Logger enforced size in bytes for a log file, should the selected method used to switch to a new log file beTime.  Currently defaults to 20MB (20*1024*1024).", "20971520", null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("LogMonitor:MaxSize", "The MS SQL Server enforced Max size in bytes for a log file, should the selected method used to switch to a new log file be Time/Size.  Currently defaults to 110MB (110*1024*1024).", "115343360", null, true));    // version 1
      // The default is the 10-minute span (6,000,000,000 ticks), and the previous-value list holds
      // the 1-minute span (600,000,000). A stored value still at 600,000,000 with a lower version
      // is raised to 6,000,000,000 by ResetPropertyIfRequired, while any other stored value is
      // kept.
      LoggerSettings.Add(new PropertySetting("DiskSpaceMonitor:CheckPeriod", "The period the Logging system checks the free disk space.  (Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a 1 minute period.", tsDiskSpaceMaxIntervalPeriod.Ticks.ToString(), new List<string>() { tsDiskSpaceMinIntervalPeriod.Ticks.ToString() }, true));    // version 1
      // These thresholds are byte counts as text: 5,368,709,120 is 5 × 1,073,741,824 and
      // 2,147,483,648 is 2 × 1,073,741,824. Both exceed Int32.MaxValue (2,147,483,647), so a
      // reader must parse them as a 64-bit number.
      LoggerSettings.Add(new PropertySetting("DiskSpaceMonitor:MinimumThreshold", "The Logging system will monitor the free disk space, and show a low level alarm should it fall below this threshold.  Currently defaults to 5GB (5*1024*1024*1024).", "5368709120", null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("DiskSpaceMonitor:WarningThreshold", "The Logging system will monitor the free disk space, and show a High level alarm should it fall below this threshold.  Currently defaults to 2GB (2*1024*1024*1024).", "2147483648", null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("DiskSpaceMonitor:CriticalThreshold", "The Logging system will monitor the free disk space, and show a Critical level alarm should it fall below this threshold.  Currently defaults to 1GB (1*1024*1024*1024).", "1073741824", null, true));    // version 1
      // Reuses the 1-hour span also used for the log file period, so changing tsFilePeriod moves
      // both defaults, and also the event and housekeeping defaults below that use it.
      LoggerSettings.Add(new PropertySetting("HouseKeeping:CheckPeriod", "The period the Logging system checks whether it needs to perform log file housekeeping.  (Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a 1 hour period.", tsFilePeriod.Ticks.ToString(), null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("HouseKeeping:Method", "The method which the logging system will perform housekeeping on navigation data log files.  (Lifespan=0, Number=1(default))", "1", null, true));    // version 1
      // The default is 1 hour (36,000,000,000 ticks), with 24 hours (864,000,000,000) as the
      // earlier value; a stored value still at 24 hours and an older version is brought down to 1
      // hour.
      LoggerSettings.Add(new PropertySetting("HouseKeeping:Lifespan", "The lifespan of log files the logging system will keep on-line, should the housekeeping method be Lifespan. This is now 1 hours worth, since after the release of v4.0, offline log files can be dynamically attached/detached for reading when required.", tsFilePeriod.Ticks.ToString(), new List<string>() { tsHouseKeepingMaxIntervalPeriod.Ticks.ToString() }, true));    // version 1
      // The default is the 8-day span, with the 7-day span as the earlier value, so a stored
      // 6,048,000,000,000 at an older version becomes 6,912,000,000,000.
      LoggerSettings.Add(new PropertySetting("HouseKeeping:LifespanOffline", "The lifespan of log files the logging system will keep off-line, before house keeping system will delete them to free disk space.  This is currently 8 days worth of log files.", tsOfflineFilePeriod.Ticks.ToString(), new List<string>() { tsFileOfflinePeriod.Ticks.ToString() }, true));    // version 1
      // A stored count still at the earlier 24 is reset to 1 on a version upgrade; any other
      // stored count is kept.
      LoggerSettings.Add(new PropertySetting("HouseKeeping:Number", "The number of log files the logging system will keep on-line, should the housekeeping method be Number. This is now 1 log file, since after the release of v4.0, offline log files can be dynamically attached/detached for reading when required.", "1", new List<string>() { "24" }, true));    // version 1
      // 192 is 8 × 24, matching the 8-day offline lifespan above at one file per hour. A stored
      // 168 (7 × 24) from the earlier default is replaced on upgrade.
      LoggerSettings.Add(new PropertySetting("HouseKeeping:NumberOffline", "The number of log files the logging system will keep off-line, before house keeping system will delete them to free disk space.  This is currently 192 log files, which assuming a log file is 1hour, will give us a maximum of 8 days offline data.", "192", new List<string>() { "168" }, true));    // version 1
      LoggerSettings.Add(new PropertySetting("ConnectionStringType", "The MS SQL Server ADO connection string to use by the logging system. (Trusted Connection=0, User Connection=1 (default), SysAdmin Connection=2). ONLY change this under the advisement of a Ixmebex Developer, as this can compromise the applications logging system.  ", "1", null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("User", "The MS SQL Server account name used by the logging system. ONLY change this under the advisement of a Ixmebex Developer, as this can compromise the applications logging system.", "mm_user", null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("Password", "The MS SQL Server accounts password used by the logging system. ONLY change this under the advisement of a Ixmebex Developer, as this can compromise the applications logging system.", "<password>", null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("SysAdminPwd", "This setting if specified, will override the MS SQL Server system administrators password.  ONLY set this under the advisement of a Ixmebex Developer, as this can compromise the applications logging system.", "", null, true));    // version 1
      LoggerSettings.Add(new PropertySetting("MaxAgeOfNfoFileInDays", "This setting represents the maximum age in days of the .nfo file containing system information that should be reused in a cef export. If the existing file is olderthan this, it will be replaced with a new .nfo file.", "31", null, true));    // version 1
      AddSettingsData("Logger", LoggerSettings);

      List<PropertySetting> PerfLogsSettings = new List<PropertySetting>();
      PerfLogsSettings.Add(new PropertySetting("NEW_CheckPeriodMillisecs", "This property setting is no longer used.", "300000", null, true));    // version 1
      PerfLogsSettings.Add(new PropertySetting("MaxSize", "This property setting is no longer used", "10000000", null, true));    // version 1
      PerfLogsSettings.Add(new PropertySetting("TotalFiles", "This property setting is no longer used.", "20", null, true));    // version 1

      AddSettingsData("PerfLogs", PerfLogsSettings);

      // As ticks, 14 days is 12,096,000,000,000, 5 days 4,320,000,000,000 and 1 day
      // 864,000,000,000. The 1-day span serves as the period or check period for both event log
      // groups below.
      TimeSpan tsEvFilePeriod			    = new TimeSpan(   14,0,0,0 );
      TimeSpan tsEvOfflineFilePeriod	= new TimeSpan(   5,0,0,0 );
      TimeSpan tsEvFileMaximumDaily   = new TimeSpan(   1,0,0,0 );

      List<PropertySetting> EventLogSettings = new List<PropertySetting>();
      // Reuses the 30-second disk space check span declared earlier, so changing that span moves
      // this default as well.
      EventLogSettings.Add(new PropertySetting("EvLogMonitor:CheckPeriod", "The period the Logging system checks the Event Log files.  (Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a 30 seconds period.", tsDiskSpaceCheckPeriod.Ticks.ToString(), null, true));    // version 1
      EventLogSettings.Add(new PropertySetting("EvLogMonitor:Method", "The method which the logging system will use to switch to a new event log file.  (Time=0, Size=1, Day=2 (default))", "2", null, true));    // version 1
      // Period is the 1-day span (864,000,000,000 ticks); the method default of 2 is the one the
      // description lists as Day.
      EventLogSettings.Add(new PropertySetting("EvLogMonitor:Period", "The lifetime in ticks for an event log file, should the selected method used to switch to a new event log file be Time. (Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a day lifetime.", tsEvFileMaximumDaily.Ticks.ToString(), null, true));    // version 1
      EventLogSettings.Add(new PropertySetting("EvLogMonitor:Size", "The size in bytes for an event log file, should the selected method used to switch to a new log file be Size. Currently defaults to 5MB (5*1024*1024).", "5242880", null, true));    // version 1
      EventLogSettings.Add(new PropertySetting("EvLogMonitor:EnforcedMax", "The Logger enforced size in bytes for an event log file, should the selected method used to switch to a new log file be Time.  Currently defaults to 10MB (10*1024*1024).", "10485760", null, true));    // version 1
      EventLogSettings.Add(new PropertySetting("EvHouseKeeping:CheckPeriod", "The period the Logging system checks whether it needs to perform event log file housekeeping.  (Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a 1 hour period.", tsFilePeriod.Ticks.ToString(), null, true));    // version 1
      EventLogSettings.Add(new PropertySetting("EvHouseKeeping:Method", "The method which the logging system will perform event log file housekeeping.  (Lifespan=0, Number=1(default))", "1", null, true));    // version 1
      EventLogSettings.Add(new PropertySetting("EvHouseKeeping:Lifespan", "No longer used, as we no longer offline event data.", tsEvOfflineFilePeriod.Ticks.ToString(), null, true));    // version 1
      EventLogSettings.Add(new PropertySetting("EvHouseKeeping:LifespanOffline", "The lifepsan of event log files the logging system will keep, before house keeping system will delete them to free disk space, when the housekeeping method is Lifespan.  This is currently 2 weeks of event data.", tsEvFilePeriod.Ticks.ToString(), null, true));    // version 1
      EventLogSettings.Add(new PropertySetting("EvHouseKeeping:Number", "No longer used, as we no longer offline event data", "5", null, true));    // version 1
      EventLogSettings.Add(new PropertySetting("EvHouseKeeping:NumberOffline_A", "The number of event log files the logging system will keep, before house keeping system will delete them to free disk space, when the housekeeping method is Number.  This is currently 26 log files, which assuming an event log file is 1 day, will give us a maximum of 26 days of event data.", "26", null, true));    // version 1
      AddSettingsData("EventLogs", EventLogSettings);


      List<PropertySetting> CalEventLogSettings = new List<PropertySetting>();
      // The calibration group checks once per day, using the same 1-day span as the event log
      // period.
      CalEventLogSettings.Add(new PropertySetting("CalEvLogMonitor:CheckPeriod", "The period the Logging system checks the Calibration Event Log files.  (Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a 1 day period.", tsEvFileMaximumDaily.Ticks.ToString(), null, true));    // version 1
      CalEventLogSettings.Add(new PropertySetting("CalEvLogMonitor:Method", "The method which the logging system will use to switch to a new calibration event log file.  (Time=0, Size=1 (default), Day=2)", "1", null, true));    // version 1
      // The 5-day span declared for event logs supplies this period, so the two groups share that
      // value.
      CalEventLogSettings.Add(new PropertySetting("CalEvLogMonitor:Period", "The lifetime in ticks for a calibration event log file, should the selected method used to switch to a new event log file be Time. (Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a 5 days lifetime.", tsEvOfflineFilePeriod.Ticks.ToString(), null, true));    // version 1
      CalEventLogSettings.Add(new PropertySetting("CalEvLogMonitor:Size", "The size in bytes for a calibration event log file, should the selected method used to switch to a new log file be Size.  Currently defaults to 1MB (1*1024*1024).", "1048576", null, true));    // version 1
      CalEventLogSettings.Add(new PropertySetting("CalEvLogMonitor:EnforcedMax", "The Logger enforced size in bytes for a calibration event log file, should the selected method used to switch to a new log file be Time.  Currently defaults to 2MB (2*1024*1024).", "2097152", null, true));    // version 1
      CalEventLogSettings.Add(new PropertySetting("CalEvHouseKeeping:CheckPeriod", "The period the Logging system checks whether it needs to perform calibration event log file housekeeping.  (Value in ticks where 1 tick == 100ns, or 10,000,000 ticks == 1 second)  Currently defaults to a day period.", tsEvFileMaximumDaily.Ticks.ToString(), null, true));    // version 1
      CalEventLogSettings.Add(new PropertySetting("CalEvHouseKeeping:Method", "The method which the logging system will perform calibration event log file housekeeping.  (Lifespan=0, Number=1(default))", "1", null, true));    // version 1
      CalEventLogSettings.Add(new PropertySetting("CalEvHouseKeeping:Lifespan", "No longer used, as we no longer offline calibration event data.", tsEvOfflineFilePeriod.Ticks.ToString(), null, true));    // version 1
      // The 7-day span from the logger section is the actual default here, although in the logger
      // group it appears only as an earlier value.
      CalEventLogSettings.Add(new PropertySetting("CalEvHouseKeeping:LifespanOffline", "The lifepsan of calibration event log files the logging system will keep, before house keeping system will delete them to free disk space, when the housekeeping method is Lifespan.  This is currently 1 week of calibration event data.", tsFileOfflinePeriod.Ticks.ToString(), null, true));    // version 1
      CalEventLogSettings.Add(new PropertySetting("CalEvHouseKeeping:Number", "No longer used, as we no longer offline calibration event data", "5", null, true));    // version 1
      CalEventLogSettings.Add(new PropertySetting("CalEvHouseKeeping:NumberOffline", "The number of calibration event log files the logging system will keep, before house keeping system will delete them to free disk space, when the housekeeping method is Number.  This is currently 7 log files.", "7", null, true));    // version 1
      AddSettingsData("CalEventLogs", CalEventLogSettings);
      // SCHEDULER
      List<PropertySetting> SchedulerSettings = new List<PropertySetting>();
      // Scheduler booleans are stored as lower-case "true" and "false" text like the rest of the
      // defaults.
      SchedulerSettings.Add(new PropertySetting("ForceSingleInterrogate", "Forces the scheduler into single interrogate mode", "false", null, true));    // version 1
      SchedulerSettings.Add(new PropertySetting("FastTrackingEnabled", "Allows the Scheduler to use ping stacking", "true", null, true));    // version 1
      // A stored value still at the earlier default 180 or 250 becomes 80 when its stored version
      // is lower than this entry's. A user-set value such as 120 keeps its value and only has its
      // version raised.
      SchedulerSettings.Add(new PropertySetting("NSHResponseTime", "The NSH Response time in ms", "80", new List<string>() { "180", "250" }, true));    // version 1
      SchedulerSettings.Add(new PropertySetting("RxWindow", "The Rx Window half-width in ms", "30", null, true));    // version 1
      SchedulerSettings.Add(new PropertySetting("HPTLockedPlanner", "Use the HPT Locked planner", "true", null, true));    // version 1
      SchedulerSettings.Add(new PropertySetting("PhaseCalibrationIntervalMinutes", "The Phase Calibration Interval in Minutes", "15", null, true));    // version 1
      SchedulerSettings.Add(new PropertySetting("LimitForAlarmForCISReplyProximity", "The limit for raising an alarm when CIS replies are too close together in ms", "30", null, true));    // version 1
      SchedulerSettings.Add(new PropertySetting("C6IncWarmupTime", "The Warm-up time for a C6 Inclinometer in seconds", "25", null, true));    // version 1
      SchedulerSettings.Add(new PropertySetting("MaxPredictionAgeSeconds", "The Maximum age of a observation that will be used for predicting range, in seconds (or 2.5 times update rate, if greater)", "30", null, true));    // version 1
      SchedulerSettings.Add(new PropertySetting("TimeRequiredToInsertExtraLongReplyInSeconds", "The minimum spare time required to insert an extra long SMS reply before a regular SMS", "2", null, true));    // version 1
      SchedulerSettings.Add(new PropertySetting("NumberOfReceivers6G", "Determines the maximum number of beacons on a single CIS", "10",null, true));    // version 1
      AddSettingsData("Scheduler", SchedulerSettings);

      // TRACKER
      List<PropertySetting> TrackerSettings = new List<PropertySetting>();
      TrackerSettings.Add(new PropertySetting("Kalman:StabilityPeriod", "Kalman Stability period in seconds", "30", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:NumberOfDivergentFixes", "Number of Divergent Fixes before filter reset", "5", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:SpeedThreshold", "The Speed Threshold for a filter reset in m/s", "10", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:MaxRejectPercentage", "Maximum percentage of observations that can be rejected", "50", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:MinReseedInterval", "The Minimum Interval for Filter Reseeds in seconds", "30", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:MinReseedFixes", "The Minimum Number of fixes for Filter Reseeds", "10", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:MinReseed1WayRange", "Minimum threshold for Reseeds for 1 way ranges in ms", "0.001", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:MinReseed2WayRange", "Minimum threshold for Reseeds for 2 way ranges in ms", "0.002", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:PlantNoiseCalStates", "Kalman Plant Noise for Calibration States in m/s squared", "0.0001", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:PlantNoiseHeadingStates", "Kalman Plant Noise for Heading States in rad/s squared", "0.01", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:PlantNoiseZVelocityStates2", "Kalman Plant Noise for Z Velocity States in m/s/s squared", "0.0125", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:PlantNoiseXYVelocityStates",  "Kalman Plant Noise for X and Y States in m/s/s squared", "0.0125", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:MaximumGNSSForwardPredictionTime", "Number of seconds that the Kalman is permitted to forward predict a vehicles position from GNSS", "1.5", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:CanReseedForPersistentRejection", "Can the Kalman reseed when there have been inadequate observations used for the whole of the stability period", "true", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:CanReseedOnDivergentInnovation", "Can the Kalman reseed when the innovation is greater after the update than before", "true", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Kalman:ReseedOnDivergentInnovationThreshold", "How much more must the innovation after be than before in order to reseed", "1e-7", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Filters:ManualDepthSD", "SD For Manual Depth in m", "0.1", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Filters:ManualHeadingSD", "SD For Manual Heading in degrees", "0.1", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Filters:LeastSquaresObservationPersistence", "Persistence Time for Least Squares Observations in Seconds", "30.0", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Filters:LeastSquaresObservationPersistenceBSMMultiple", "Persistence multiple for Least Squares Observations from BSM update rate", "2.5", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Filters:DepthAidingInfoPerUpdate","Sets the Depth Aiding underline per update rather than per vehicle","false", null, true)); // Version 1
      TrackerSettings.Add(new PropertySetting("Filters:PositionAidingInfoPerUpdate", "Sets the Position Aiding underline per update rather than per vehicle", "false", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Filters:AllowSubseaToSubseaVehicleTracking", "DANGEROUS! - Allows subsea vehicles to track other subsea vehicles - To only be used where one vehicle has a position device - otherwise the two vehicles will try and track each other", "false", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("Filters:VolumetricSoundSpeedLowerLimit", "Lower Limit for Sound Speed from Volumetric Array in m/s", "1000", null, true));    // version 1
      // A stored upper limit still at the earlier 2000 is raised to 10000 on a version upgrade;
      // other stored limits are kept.
      TrackerSettings.Add(new PropertySetting("Filters:VolumetricSoundSpeedUpperLimit", "Upper Limit for Sound Speed from Volumetric Array in m/s", "10000", new List<string>() { "2000" }, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsManager:MinGPSOnlyUpdateIntervalMs", "Minimum interval for GPS Only Updates in ms", "500", null, true));  // Version 1
      TrackerSettings.Add(new PropertySetting("ObsManager:ImmediatelyUpdateSurfaceVehiclesFromGPS", "Do a GPS update for surface vehicles, even when doing acoustics", "true", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("FilterManager:RangeGateMode_2","Range gating mode AUTO or OBSFILTER or SIMPLE or XYZKALMAN", "AUTO", null, true));  // Version 1
      TrackerSettings.Add(new PropertySetting("FilterManager:OverrideNoAcousticsNoReports", "Force Reports even when there is no Acoustics", "false", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:PlantNoiseRange_2", "Plant noise for ranges in Range Observation Filter", "3.0", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:PlantNoiseRangeForVelocity", "Plant noise for velocities in Range Observation Filter", "0.001", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:RangeMode", "Mode for Range Obs filter WITHOUT_VELOCITY or WITH_VELOCITY or NO_FILTER", "WITHOUT_VELOCITY", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:RangeRejectMax", "Maximum number of Ranges that can be Rejected in a row", "3", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:RangeCanReject", "Can ranges be rejected", "true", null, true));    // version 1
      // A stored 0.004 from the earlier default becomes 0.0025. The match is exact text, so a
      // stored "0.0040" would not be treated as the old default.
      TrackerSettings.Add(new PropertySetting("ObsFilter:PlantNoiseLM", "Plant noise for L&M in L&M Observation Filter", "0.0025", new List<string>() { "0.004" }, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:PlantNoiseLMForVelocity", "Plant noise for L&M velocity in L&M Observation Filter", "0.004", null, true));    // version 1
      // Same reset rule as the L&M noise above: only the exact text "0.004" at an older version is
      // replaced with "0.0025".
      TrackerSettings.Add(new PropertySetting("ObsFilter:PlantNoiseLMN", "Plant noise for L&M&N in L&M&N Observation Filter", "0.0025", new List<string>() { "0.004" }, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:PlantNoiseLMNForVelocity", "Plant noise for L&M&N velocity in L&M&N Observation Filter", "0.004", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:LMMode", "Mode for L&M Obs filter WITHOUT_VELOCITY or WITH_VELOCITY or NO_FILTER", "WITHOUT_VELOCITY", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:LMRejectMax", "Maximum number of L&M's that can be Rejected in a row", "3", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:LMNRejectMax", "Maximum number of L&M&N's that can be Rejected in a row", "3", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("ObsFilter:LMCanReject", "Can L&M's be rejected", "true", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("RFM:AlarmWhenGyroCompattWithoutBSM", "Raise an alarm if you have a GyroCompatt but have not configured Beacon Sensor Monitoring", "true", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("SprintFilter:DiscardGnssHeight", "Whether the Spring Filter should discard the GNSS height", "true", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("SprintFilter:NoDepthAidingAngle", "No depth aiding will be used for angles less than this", "25.0", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("SprintFilter:FullDepthAidingAngle", "Depth aiding will replace the direction for angles greater than this", "35.0", null, true));    // version 1
      TrackerSettings.Add(new PropertySetting("SprintFilter:MaximumDepthAgeSeconds", "Depth observations will be used if this are not older than this time in seconds", "30.0", null, true));    // version 1
     
      AddSettingsData("Tracker", TrackerSettings);
     
      //DEVICE MANAGER
      List<PropertySetting> DeviceManagerSetting = new List<PropertySetting>();
      DeviceManagerSetting.Add(new PropertySetting("DisablePhaseCalibration", "Disables ANY phase calibration commands", "false", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("EnableNSHStatistics", "Enable/Disable logging NSH Statistics", "false", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("UDPMode", "UDP Mode (Uni,Multi or Broadcast)", "Broadcast", null, true));    // version 1
      // Address and ports are plain text defaults; nothing here checks that they form a valid
      // address or port range.
      DeviceManagerSetting.Add(new PropertySetting("DebugIPAddress", "IP Address to use", "127.0.0.1", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DebugTransmitPort", "UDP Transmit Port", "55555", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DebugReceivePort", "UDP Receive Port", "44444", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DataLoggingEnabled", "Enable/Disable logging to disk", "true", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DataLoggingRateInSeconds", "Length of time in seconds to log per file", "1800", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DataLoggingNumberOfFiles", "Total number of files to log. Logging will roll round to the start after this value is reached", "24", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("INSDataLoggingNumberOfFiles", "Total number of INS files to log. INS Logging will roll round to the start after this value is reached", "4464", null, true));    // version 1

      DeviceManagerSetting.Add(new PropertySetting("LodestarConfigurationFile", "The default filename of the Lodestar configuration file", "LSDefaultConfig.txt", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("ReportsContainDataWhenInvalid", "This allows you to still have position data in reports when they are flagged as invalid", "false", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("ReportsRepeatDelaySeconds", "This specifies the delay after a position update should have occurred before a repeat report is sent", "0.5", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("ReportsFlagAsInvalidIfGpsEnabled", "Flag positions in telegrams as invalid while the GNSS is enabled", "true", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("ReportsAllowTelegramsWrtVehicleReferencePoints", "Allow output telegrams with respect to vehicle reference points", "false", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("TransceiverCALResetCount", "How many failed phase calibrations to do before executing a transceiver reset", "10", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("UseNMEAChecksum", "Use NMEA checksum", "true", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("PositionDeviceVerticalSDScaleFactor", "Vertical SD scale factor", "1.0", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("GnssSpeedCalculationWindow", "Length of window for speed calculaton from GNSS in seconds", "20.0", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("NumberOfSamples", "GDT number of good samples rejection limit.", "6", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("ResolverTechniqueTone", "HPT number of good samples rejection limit 'Tone'", "6", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("ResolverTechniqueWideband", "HPT number of good samples rejection limit 'Wideband'", "6", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("GyroOnThreshold", "Gyro Compatt current threshold for gyro enabled/disable detection", "-800", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DesiredGainValue", "The optimimum gain level", "-15", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("GainChangeValue", "Gain change step", "10", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("dBVLimit1", "Auto gain dBV limit 1", "-3", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("dBVLimit2", "Auto gain dBV limit 2", "-10", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("dBVLimit3", "Auto gain dBV limit 3", "-20", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("dBVLimit4", "Auto gain dBV limit 4", "-36", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("MaximumGain", "Maximum gain level", "70", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("MinimumGain", "Minimum gain level", "0", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("MinimumRefNoise", "Minimum gain level reference to noise", "40", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("AllowHPR300Channels", "Allow the use of HPR300 channels", "false", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("UseTimeSync", "Allow the TIME command to be used", "true", null, true));    // version 1

      DeviceManagerSetting.Add(new PropertySetting("UseTimeSyncOnBR", "Embed time in BR command", "false", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("Disable418BCDHAIN", "For 418BCD Telegram don't use HAIN use LBL instead", "true", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DisableFFTpinging", "Disable FFT heartbeat", "true", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("TransceiverBlockingPeriod", "Default blocking period of 6G Transceivers in milliseconds", "100", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("PTPToQPCMaxOffset", "UNUSED", "0.5", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("SystemIndex", "The navigation index or connection number used for multi-user subscription mode", "1", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("AllowAllDataParityStopBitCombinations", "Allow all combinations of 7/8 bit data, O/E/N parity and 1 or 2 stop bits", "false", null, true));    // version 1
	  DeviceManagerSetting.Add(new PropertySetting("SENSCommandTemperatureMaxAge", "Max age in seconds of valid temperature measurement", "10", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("SENSCommandPressureMaxAge", "Max age in seconds of valid pressure measurement", "10", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("SENSCommandSoundVelocityMaxAge", "Max age in seconds of valid sound velocity measurement", "10", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("SENSCommandInclinometerMaxAge", "Max age in seconds of valid inclinometer measurement", "15", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("SENSCommandHeadingRollPitchMaxAge", "Max age in seconds of valid Heading/Roll/Pitch measurement", "10", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("UseSNRForDirectionSD", "Use the SNR to calculate the Direction SD (for 6G) rather than QbSum", "true", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DirectionSDFloor", "The minimum value for Direction SD", "0.000001", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("RangeSDFloor", "The minimum value for Range SD in seconds", "0.0001", null, true));   // Version 1
      DeviceManagerSetting.Add(new PropertySetting("LogRawComms", "Determines whether the data logged to the comms files are raw bytes or decoded bytes", "true", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("NSHTimeSyncOffset", "Centre for offset for ZDA message with respect to PPS", "0", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("VoltageDropDelay", "Delay on voltage drop in milliseconds", "5000", null, true));    // version 1

      DeviceManagerSetting.Add(new PropertySetting("NSHPermanentPortPower", "Determines whether power should be permanently applied to NSH ports", "false", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("VolumetricArrayMinDirectionSD", "The minimum value for a volumetric arrays Direction SD", "0.1", null, true));
      DeviceManagerSetting.Add(new PropertySetting("TimeAnomalyTriggerSet", "The level at which the time alarm for latent or future comms is triggered, in milliseconds", "400", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("TimeAnomalyTriggerClear", "The level at which the time alarm for latent or future comms is cleared, in milliseconds", "200", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("MaxRRTimeoutSeconds", "The maximum timeout for the RR, in seconds", "30", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("OperatingRangePowerAndGain", "Use auto calculated power and gain values", "true", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DefaultTransceiverGain6G", "The default 6G operational transceiver gain", "-1", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DefaultTransceiverGain5G", "The default 6G operational transceiver gain", "-1", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DefaultTransceiverPower6G", "The default operational range 6G transceiver power", "High", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DefaultTransceiverPower5G", "The default user specified 6G transceiver power", "High", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DefaultTransceiverTxTelemetry", "The default user specified transceiver transmit telemetry", "200bps", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DefaultTransceiverRxTelemetry", "The default user specified transceiver receive telemetry", "200bps", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DefaultTransceiverTelemetryWait", "The default user specified transceiver telemetry wait time in seconds", "6", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("RejectRangeOnSample", "Flags the range validity to false when set to true and range sample < (ResolverTechniqueWideband or ResolverTechniqueTone) value", "false", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("NMEAMessageMaxOutputLength", "The maximum number of characters allowed in output of a NMEA message", "82", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DeploymentMachineSpeedAlarmThresholdKnots", "The threshold speed in knots the vessel can travel before an alarm is raised when the deployment machine pole is deployed", "7.0", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("DeploymentMachineSpeedAlarmHysteresisKnots", "The hysteresis value of speed in knots the vessel must reduce it's velocity below the alarm threshold to clear the deployment machine 'pole is deployed' alarm", "0.5", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("EnableExtendedDoppler", "Assigns detectors within HPT for Doppler processing", "false", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("InterpolationBufferSize", "Number of Observations in Interpolation Buffers", "30000", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("GetTransceiverOffset", "Retrieve offsets from the transceiver and update the reference frame orientation offsets accordingly", "true", null, true));    // version 1
      DeviceManagerSetting.Add(new PropertySetting("UsePPDInsteadOfTS9", "Force legacy PPD mode when using TS9 capable devices", "false", null, true));    // version 1
      AddSettingsData("DeviceManager", DeviceManagerSetting);
      // Add new setting if it does not exist so that we don't overwrite the existing ApplicationSettings.xml file
      if (!CheckSettingsDataExists("DeviceManager", "DataLoggingLogFilePrefix"))
      {
        AddSettingsData("DeviceManager", new PropertySetting("DataLoggingLogFilePrefix", "UNUSED", "1", null, true));    // version 1
      }
      if (!CheckSettingsDataExists("DeviceManager", "LodestarDataLoggingLogFilePrefix"))
      {
        AddSettingsData("DeviceManager", new PropertySetting("LodestarDataLoggingLogFilePrefix", "UNUSED", "1", null, true));    // version 1
      }
      // Rename setting
      if (!CheckSettingsDataExists("DeviceManager", "DisableSMSAck"))
      {
        // EnableSMSAck is added only when the group has no property named DisableSMSAck; the check
        // is on that other name, not on EnableSMSAck itself.
        AddSettingsData("DeviceManager", new PropertySetting("EnableSMSAck", "Enable/Disable acknowledgement of SMS payload receipt. Default is enabled", "true", null,true));    // version 1
      }


      //JOB
      List<PropertySetting> JobSetting = new List<PropertySetting>();
      JobSetting.Add(new PropertySetting("TemplateLock", "This property setting defines whether the job template can be modified by the user. On creation of the application settings file the default is that the job template is unlocked .i.e. it can be modified. This state can be modified via the Tools\\Options.", "false", null, true));    // version 1
      JobSetting.Add(new PropertySetting("AllowAddingBeaconsToSurfaceVessels", "This property setting defines whether the user is able to add beacons to surface vessels when setting up a job within DeNovo. On creation of the application settings file the default is that it is not possible, and this causes the \"Add Beacon\" context menu option to be hidden when right clicking on a surface vessel. Changing the setting to true will enable the menu option.", "false", null, true));    // version 1
      JobSetting.Add(new PropertySetting("AllowLegacyCreationOfBeacons", "This property setting defines whether the user can create beacons via the old system editor context menu.On creation of the application settings file the default is that it is not possible. Normally the Add Beacon Wizard should be used. This feature is only provided for used by engineering or test.", "false", null, true));    // version 1
      JobSetting.Add(new PropertySetting("DefaultOperatingDepthMetres", "This property setting defines the default operating depth that is displayed in new job wizard when it is opened.", "2000", null, true));    // version 1
      // Empty-string defaults are still stored as properties, so PropertyItemExists finds them and
      // the merge in Create never re-adds them over a value the user has since chosen.
      JobSetting.Add(new PropertySetting("MostRecentlyUsedBeaconType", "The Add Beacon Wizard that is available as part of the Beacons table from Adelaide onwards uses this property setting to configure the beacon type list such that the most recently selected beacon type is pre-seleted when the wizard is next opened.", "", null, true));    // version 1
      JobSetting.Add(new PropertySetting("MostRecentlyUsedTransducerType", "The Add Beacon Wizard that is available as part of the Beacons table from Adelaide onwards uses this property setting to select the beacon transducer type that was most recently selected (where the beacon type supports it) when the wizard is next opened.", "", null, true));    // version 1
      JobSetting.Add(new PropertySetting("DistanceUnits", "This property setting defines the default units that are used when displaying distances. On creation of the appplication settings file the default unit is metres, however it is possible for the unit type to be modified  via the Tools\\Options to: DistanceMetres, DistanceUSSurveyFeet, DistanceMilliMetres, or DistanceInternationalFeet.", "DistanceMetres", null, true));    // version 1
      JobSetting.Add(new PropertySetting("SpeedUnits", "This property setting defines the default units that are used when displaying velocities. On creation of the appplication settings file the default unit is metres per second, however it is possible for the unit type to be modified  via the Tools\\Options to: SpeedMetresPerSecond or SpeedUSSurveyFeetPerSecond.", "SpeedMetresPerSecond", null, true));    // version 1
      JobSetting.Add(new PropertySetting("TemperatureUnits", "This property setting defines the default units that are used when displaying temperature. On creation of the appplication settings file the default unit is degrees Celcius, however it is possible for the unit type to be modified  via the Tools\\Options to: TemperatureCelsius or TemperatureFahrenheit.", "TemperatureCelsius", null, true));    // version 1
      JobSetting.Add(new PropertySetting("DisplayFormat", "This property setting defines the default units that are used when displaying world frame position. On creation of the appplication settings file the default unit is UTM, however it is possible for the unit type to be modified  via the Tools\\Options to: UTM, LatLongDeg, LatLongMin or LatLongSec.", "UTM", null, true));    // version 1
      JobSetting.Add(new PropertySetting("DisplayFormatRelative", "This property setting defines the default units that are used when displaying relative position. On creation of the appplication settings file the default unit is Cartesian: East/North/Depth, however it is possible for the unit type to be modified  via the Tools\\Options to: RangeBearing : Range/Bearing/Depth.", "Cartesian", null, true));    // version 1
      JobSetting.Add(new PropertySetting("PressureUnits", "This property setting defines the default units that are used when displaying atmospheric pressure. On creation of the appplication settings file the default unit is kilo Pascal (kPa), however it is possible for the unit type to be modified  via the Tools\\Options to: kilo Pascal (kPa) or pounds per square inche (psi).", "PressureInKPa", null, true));    // version 1
      AddSettingsData("Job", JobSetting );

      //DUAL REDUNDANCY
      List<PropertySetting> DualRedundancySetting = new List<PropertySetting>();
      // DataLoggingEnabled, DataLoggingRateInSeconds and DataLoggingNumberOfFiles repeat names
      // from DeviceManager. ResetPropertyIfRequired matches by name across all groups, so a
      // version upgrade driven by either group's default also visits the same-named stored entry
      // in the other group.
      DualRedundancySetting.Add(new PropertySetting("Enabled", "Whether Dual Redundancy is enabled or not", "true", null, true));    // version 1
      DualRedundancySetting.Add(new PropertySetting("DataLoggingEnabled", "Whether or not Data Logging is enabled or not", "true", null, true));    // version 1
      DualRedundancySetting.Add(new PropertySetting("DataLoggingRateInSeconds", "Data Logging Rate in Seconds", "1800", null, true));    // version 1
      DualRedundancySetting.Add(new PropertySetting("DataLoggingNumberOfFiles", "Number of Data Logging Files to be used", "24", null, true));    // version 1
      AddSettingsData("DualRedundancy", DualRedundancySetting );


      List<PropertySetting> ArrayPlanningSetting = new List<PropertySetting>();
      ArrayPlanningSetting.Add(new PropertySetting("NumberOfWaypoints", "This property setting specifies the default number of beacons that are to be in the array. The value is displayed in the array planning tool on opening and if unmodified will be used to determine the distribution of the beacons around the array perimeter.", "5", null, true));    // version 1
      ArrayPlanningSetting.Add(new PropertySetting("CentreEastingMetres", "The default eastings of the central reference point for the array in metres. The value is displayed in the array planning tool on opening. If unmodified it is used to calculate the positions of the beacons around the array perimeter.", "500000", null, true));    // version 1
      ArrayPlanningSetting.Add(new PropertySetting("CentreNorthingMetres", "The default northings of the central reference point for the array in metres. The value is displayed in the array planning tool on opening. If unmodified it is used to calculate the positions of the beacons around the array perimeter.", "6000000", null, true));    // version 1
      ArrayPlanningSetting.Add(new PropertySetting("WaterDepthMetres", "This property setting is the default average water depth for the array deployment area in metres. The value is displayed in the array planning tool on opening and if unmodified will be used in conjunction with the boresight angle to determine the radius of the array.", "1000", null, true));    // version 1
      ArrayPlanningSetting.Add(new PropertySetting("BoresightAngleDegrees", "This property setting is the default boresight angle for the acoustic path in degrees. The value is displayed in the array planning tool on opening and if unmodified will be used in conjunction with the average water depth to determine the radius of the array.", "10", null, true));    // version 1
      ArrayPlanningSetting.Add(new PropertySetting("CommonRotationAngleDegrees", "The beacons are positioned around the array perimeter in a clockwise rotation relative to north. This property setting defines the relative clockwise offset in degrees of the first beacon from north.", "0", null, true));    // version 1
      AddSettingsData("ArrayPlanning", ArrayPlanningSetting);


      List<PropertySetting> QuickTrackSetting = new List<PropertySetting>();
      // All QuickTrack defaults start empty, so the tool's stored choices stay empty until
      // something saves a value.
      QuickTrackSetting.Add(new PropertySetting("ActionOnClose", "Determines what happens to beacons when the tool is closed. Beacons can remain as QuickTrack, be converted to permanent or be deleted", "", null, true));    // version 1
      QuickTrackSetting.Add(new PropertySetting("BeaconType", "Type of beacon created by the tool", "", null, true));    // version 1
      QuickTrackSetting.Add(new PropertySetting("TransceiverPower", "Determines the transceiver power for newly created beacons.", "", null, true));    // version 1
      QuickTrackSetting.Add(new PropertySetting("TransceiverGain", "Determines the transceiver gain for newly created beacons.", "", null, true));    // version 1
      QuickTrackSetting.Add(new PropertySetting("WakeUp", "Determines the wakeup setting for newly created beacons.", "", null, true));    // version 1
      QuickTrackSetting.Add(new PropertySetting("UpdateRate", "Determines the update rate setting for newly created beacons.", "", null, true));    // version 1
      AddSettingsData("QuickTrackTool", QuickTrackSetting);
            
      List<PropertySetting> RemoteControlSettings = new List<PropertySetting>();
      RemoteControlSettings.Add(new PropertySetting("EnableExclusiveControlOfSystem", "Determines whether the RC client or the UI has exclusive control of the system. True=YES: means only one of UI or RC can control the system. False=NO: means both the UI and RC can control the system without lockouts.", "True", null, true));    // version 1
      AddSettingsData("RemoteControl", RemoteControlSettings);

      List<PropertySetting> ChartSettings = new List<PropertySetting>();
      ChartSettings.Add(new PropertySetting("MaxChartRange", "Determines how far you can zoom out on the chart (# max metres across chart)", "15000", null, true));    // version 1
      AddSettingsData("Chart", ChartSettings);

      List<PropertySetting> DATSettings = new List<PropertySetting>();
      DATSettings.Add(new PropertySetting("MaxRepositories", "Determines how many log files are loaded by DAT. ", "5", null, true));    // version 1
      DATSettings.Add(new PropertySetting("PlotValidTravelTime", "Only plot travel time observations flagged as valid", "true", null, true));    // version 1
      AddSettingsData("DataAnalysisTool", DATSettings);

      List<PropertySetting> CasiusSettings = new List<PropertySetting>();
      CasiusSettings.Add(new PropertySetting("PreferredVersion", "Which Casius version to run, if dongle permits", "6", null, true));    // version 1
      AddSettingsData("CasiusTool", CasiusSettings);

      // Saving writes to fullPath, so the paths must already be set. Create passes false when it
      // only needs the defaults for comparison, and true when no file could be loaded and it
      // writes a new file.
      if (bSave) { Save(); }
    }

    /// <summary>
    /// Constructor allowing main settings file to copied whilst 
    /// removing non-serialisable settings objects & data
    /// </summary>
    /// <param name="orig"></param>
    /// <param name="bRemoveNonSerializableSettings"></param>
    public ApplicationSerializer( ApplicationSerializer orig, bool bRemoveNonSerializableSettings)
    {
      // Properties are copied one at a time through the single-property overload, which creates
      // each group when its first property is added. With stripping on, a group whose properties
      // are all unmarked never appears in the copy. Group order follows orig.Settings, which sets
      // the order in the written XML.
      foreach (SettingsData settingsData in orig.Settings)
      {
        foreach (PropertySetting setting in settingsData.Properties)
        {
          // If data is to be stripped of non-serialised data items
          // do so accordingly
          if (bRemoveNonSerializableSettings)
          {
            if (true == setting.Serialise)
            {
              AddSettingsData(settingsData.Name, setting);
            }
          }
          else
          {
            AddSettingsData(settingsData.Name, setting);
          }
        }
      }
    }
    /// <summary>
    /// Recomputes both statics on every call from the private folder, the \Ixmebex\ folder, the
    /// install name and \System\Config, then adds the file name. The config subpath is built here
    /// separately from DefaultConfigFolder, although the text is the same.
    /// </summary>
    private static void InitialisePaths()
    {
      folder = FolderHelper.GetPrivateFolderPath();
      folder += "\\Ixmebex\\" + ProductSettings.InstallName + "\\System\\Config"; 
      fullPath = folder + "\\" + fileName;
    }

    /// <summary>
    /// Created an instance of the ApplicationSerialiser class and 
    /// initialises this by calling the Create() function which looks
    /// for the ApplicationSetting.xml file. If this cannot be found then
    /// it is recreated
    /// </summary>
    /// <param name="bForceReload"></param>
    /// <returns></returns>
    public static ApplicationSerializer Open( bool bForceReload = false )
    {
      // The null check and Create run under the write lock, so two threads opening at once build
      // only one instance. A forced reload replaces the cached instance, so callers holding the
      // earlier object keep it while later calls get the new one.
      using ( m_ApplicationSerializerLock.EnterWrite() )
      {
        // If not instance has been created or a forced reload then do so
        if (null == s_ApplicationSerializer || bForceReload)   // Opening for first time
        {
          s_ApplicationSerializer = Create();
        }
      }
      return s_ApplicationSerializer;
    }

    private static ApplicationSerializer Create()
    {
      using ( m_ApplicationSerializerLock.EnterWrite() )
      {
        try
        {
          // Paths are recomputed on every Create, so a forced reload picks up the private folder
          // as it is at that moment.
          InitialisePaths();

          // Open ApplicationSetting.xml file if it exists
          if (File.Exists(fullPath))
          {
            // Only the public instance field Settings is written and read; the static path, lock
            // and cached-instance fields are not part of the XML.
            XmlSerializer xs = new XmlSerializer(typeof(ApplicationSerializer));
            // Open duplicate file with proper sharing options
            // This actually corrects the sharing, and allows exists application readers to see the change
            using (FileStream fileStream = File.Open(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
              // Malformed XML makes Deserialize throw InvalidOperationException. The outer catch
              // logs it and control falls through to building and saving fresh defaults, which
              // replaces the file's contents.
              ApplicationSerializer runtimeApplicationSerializer = xs.Deserialize(fileStream) as ApplicationSerializer;
              fileStream.Close();

              // Opened ApplicationSettings.XML file, now merge any new settings obtained directly from installed product code
              bool bSaveRevisedSettings = false;

              // Get full pool of settings directly from installed product code
              ApplicationSerializer sharedConfigurationSettings = new ApplicationSerializer( false );

              // Removes a stored Server entry only when its version is below 1. The merge loop
              // below then finds Server missing and adds the computed default, so an old stored
              // name is replaced by the current lookup.
              if (runtimeApplicationSerializer.RemoveExistingSettingDataProperty("Logger", "Server", 1))
              {
                bSaveRevisedSettings = true;
              }

              // Loop through and look for settings missing from serialised settings
              foreach (SettingsData pSharedSettingGroup in sharedConfigurationSettings.Settings)
              {
                // For each settings data group directly from installed code
                // verify each settings entry is cross-referenced to our recorded settings
                // if not then add it toour data & record a save is needed
                // We also check for missing settings properties
                // Note we effectively make the serialised ApplicationSettings file
                // a history of all program settings
                foreach (PropertySetting pSharedSettingSubGroup in pSharedSettingGroup.Properties)
                {
                  // Check for existence of property item
                  if ( false == PropertyItemExists( runtimeApplicationSerializer, pSharedSettingGroup.Name, pSharedSettingSubGroup.Name))
                  {
                    // Add the property item missing from the log
                    runtimeApplicationSerializer.AddSettingsData( pSharedSettingGroup.Name, pSharedSettingSubGroup );

                    // Only save settings data if this property is itself marked for serialisation
                    if (pSharedSettingSubGroup.Serialise)
                    {
                      bSaveRevisedSettings = true;
                    }
                  }
                  // Check for changes of version & property setting default value -- used to remove default value replacements
                  if (ResetPropertyIfRequired( runtimeApplicationSerializer, pSharedSettingSubGroup ))
                  {
                    bSaveRevisedSettings = true;
                  }
                }

              }

              // Check whether we need to save the configuration after all those additions
              if (bSaveRevisedSettings)
              {
                // Save logs its own serialisation failures rather than throwing them, so the
                // merged instance is returned even when the write did not succeed.
                runtimeApplicationSerializer.Save();
              }
              return runtimeApplicationSerializer;
            }
          }
        }
        catch (Exception e)
        {
          WindowsEvent.Log(e);
        }
      }
      // Reached when the file does not exist or any step above threw. A defaults instance is built
      // and saved over fullPath, and Open caches the instance returned here.
      return new ApplicationSerializer(true);
    }

    /// <summary>
    /// For each group, the first stored property with the given name and a lower Version is brought
    /// up to the default's Version and history. Its value is replaced only if it exactly equals one
    /// of the earlier default values. Null arguments return false without searching. Example: a
    /// stored NSHResponseTime of "250" at a lower version becomes "80", while a stored "120" keeps
    /// its value, still gets the new version, and true is returned.
    /// </summary>
    static private bool ResetPropertyIfRequired( ApplicationSerializer serializer, PropertySetting propertySettingToReset)
    {
      Boolean bRetVal = false;
      if (null == serializer || null == propertySettingToReset)
      {
        return bRetVal;
      }
      try
      {
        List<SettingsData> settingsDataList = serializer.Settings;
        for (int j = 0; j < settingsDataList.Count; j++)
        {
          for (int i = 0; i < settingsDataList[j].Properties.Count; i++)
          {
            PropertySetting pSs = settingsDataList[j].Properties[i];
            // CompareOrdinal makes the name match exact and case-sensitive, with no culture rules.
            if (0 == string.CompareOrdinal( pSs.Name, propertySettingToReset.Name))
            {
              // check for old version matches and remove if present
              if (pSs.Version < propertySettingToReset.Version)
              {
                for (int iCount = 0; iCount < propertySettingToReset.PreviousVersionValues.Count; iCount++)
                {
                  // Values are compared as plain strings, so "2.0" against "2" or a difference in
                  // case counts as a user change and the value is left alone.
                  if (pSs.Value == propertySettingToReset.PreviousVersionValues[iCount])
                  {
                    pSs.Value = propertySettingToReset.Value;
                    break;
                  }
                }
                // The version is raised even when no earlier value matched, so a user-changed
                // value is examined only once; on later runs the versions are equal and the
                // property is skipped.
                settingsDataList[j].Properties[i].Version = propertySettingToReset.Version;
                // Save's copy takes the version from the history, so the history must follow.
                pSs.PreviousVersionValues.Clear();
                pSs.PreviousVersionValues.AddRange(propertySettingToReset.PreviousVersionValues);
                bRetVal = true;
                break;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        WindowsEvent.Log(e);
      }
      return bRetVal;
    }

    /// <summary>
    /// Only the first group with the exact name is searched. A missing group gives false, and the
    /// value written to the out parameter is discarded because only existence matters here.
    /// </summary>
    static private bool PropertyItemExists( ApplicationSerializer serializer, string sName, string sProperty)
    {
      // Attempt to get property setting value
      string sPropertySetting = "";
      bool bGotIt = false;
      foreach (SettingsData setting in serializer.Settings)
      {
        if (setting.Name == sName)
        {
          bGotIt = setting.GetProperty(sProperty, out sPropertySetting);
          break;
        }
      }
      return bGotIt;
    }
    
    /// <summary>
    /// Creates an xml file in the appdata directory based on default settings
    /// if the file doesn't already exist
    /// </summary>
    public static bool CreateIfNotFound()
    {
      // Returns true only when it wrote a new file. The defaults instance it builds is then
      // dropped, so Open's cached instance is neither set nor refreshed, and the next Open reads
      // the new file.
      bool bCreated = false;
      using ( m_ApplicationSerializerLock.EnterWrite() )
      {
        try
        {
          InitialisePaths();
          if (!File.Exists(fullPath))
          {
            // Constructing with true calls Save, which creates the config folder with its security
            // settings if needed before writing.
            new ApplicationSerializer(true);
            bCreated = true;
          }
        }
        catch (Exception e)
        {
          WindowsEvent.Log(e);
        }
      }
      return bCreated;
    }

    /// <summary>
    /// Writes this instance to fullPath under the write lock, so it depends on InitialisePaths
    /// having set folder and fullPath beforehand.
    /// </summary>
    private void Save()
    {
      using ( m_ApplicationSerializerLock.EnterWrite() )
      {
        // Check whole directory exists before saving file
        if (!Directory.Exists(folder))
        {
          // A new folder is created with the security object filled by SetUserDirectorySecurity,
          // so it carries those rules from the moment it exists; an existing folder is left as it
          // is.
          DirectorySecurity folderSecurity = new DirectorySecurity();
          Helpers.SystemSecurity.SetUserDirectorySecurity(folderSecurity);
          Directory.CreateDirectory(folder, folderSecurity);
        }
        if (!File.Exists(fullPath))
        {
          // This step and the folder creation run outside the try, so an exception from either one
          // propagates to the caller instead of being logged.
          File.Create(fullPath).Close();
        }
        try
        {
          // Only properties flagged for serialisation reach the file, so values such as the
          // computed Server name stay in memory only.
          ApplicationSerializer stripApplicationSerializer = new ApplicationSerializer(this, true); // Strip non-serialised data
          XmlSerializer xs = new XmlSerializer(typeof(ApplicationSerializer));
          // File.Open with FileMode.Create truncates an existing file, so the new XML fully
          // replaces the old contents. This overload opens for read and write with no sharing
          // while the write is under way.
          using (FileStream fileStream = File.Open(fullPath, FileMode.Create))
          {
            xs.Serialize(fileStream, stripApplicationSerializer);
          }
          // Make sure we apply the special settings file security settings
          if (File.Exists(fullPath))
          {
            try
            {
              // A failure to apply file security is logged separately, so it does not undo or hide
              // the file that has already been written.
              Helpers.SystemSecurity.CheckAndSetFileSecurity(fullPath, true, true);
            }
            catch (Exception e)
            {
              // Not the end of the world === Event log whether we failed for record
              WindowsEvent.Log(e);
            }
          }
        }
        catch (Exception e)
        {
          WindowsEvent.Log(e);
        }
      }
    }
    /// <summary>
    /// Remove any previous existing setting or property
    /// </summary>
    /// <param name="sSettingName"></param>
    /// <param name="sPropertyName"></param>
    /// <param name="nVersionToProtect"></param>
    private bool RemoveExistingSettingDataProperty(string sSettingName, string sPropertyName, int nVersionToProtect)  // Version pass-thru is 0 when not required
    {
      Boolean bRemovedData = false;
      try
      {
        foreach (SettingsData current in Settings)
        {
          if (current.Name == sSettingName) // Found essential settings data
          {
            foreach (PropertySetting prop in current.Properties)
            {
              if (prop.Name == sPropertyName) // Found data property we are seeking to remove
              {
                if (prop.Version >= nVersionToProtect) // Setting is deemed to be post version requested
                {
                  break;
                }
                // Remove the property item
                bRemovedData = current.Properties.Remove(prop);
                break;
              }
            }
            // The outer loop stops after the first matching group even if that group did not
            // contain the property.
            break;
          }
        }
      }
      catch (Exception e)
      {
        WindowsEvent.Log(e);
      }
      return bRemovedData;
    }

    /// <summary>
    /// This queries the ApplicationSettings (deserialised) for a named settings property item
    /// </summary>
    /// <param name="sName"></param>
    /// <returns></returns>
    public SettingsData GetSettingsData( string sName )
    {
      SettingsData data = null;
      foreach (SettingsData current in Settings)
      {
        if (current.Name == sName)
        {
          data = current;
          break;
        }
      }
      return data;
    }

    /// <summary>
    /// If no group has this name, the empty string set here is returned and the miss is written to
    /// the Windows event log. When the group exists, the result is whatever GetProperty puts in its
    /// out parameter, and a false return from it is logged as well.
    /// </summary>
    public string GetSettingsData(string sName, string sProperty)
    {
      string sPropertySetting = "";
      bool bGotIt = false;
      foreach (SettingsData current in Settings)
      {
        if (current.Name == sName)
        {
          bGotIt = current.GetProperty(sProperty, out sPropertySetting);
          break;
        }
      }
      if (!bGotIt)
      {
        WindowsEvent.Log("ApplicationSerializer.GetSettingsData(" + sName + "," + sProperty + ") failed to retrieve property");
      }
      return sPropertySetting;
    }

    /// <summary>
    /// CheckSettingsDataExists decides first, so a missing group or property returns sDefaultValue
    /// unchanged and logs nothing. A log entry is written only when that check passes but
    /// GetProperty then reports failure.
    /// </summary>
    public string GetSettingsData( string sName, string sProperty, string sDefaultValue )
    {
      string sPropertySetting = sDefaultValue;
      if (CheckSettingsDataExists(sName, sProperty))
      {
        bool bGotIt = false;
        foreach (SettingsData current in Settings)
        {
          if (current.Name == sName)
          {
            bGotIt = current.GetProperty(sProperty, out sPropertySetting);
            break;
          }
        }
        if (!bGotIt)
        {
          WindowsEvent.Log("ApplicationSerializer.GetSettingsData(" + sName + "," + sProperty + "," + sDefaultValue + ") failed to retrieve property");
        }
      }
      return sPropertySetting;
    }

    /// <summary>
    /// Searches only the first group with this name, and a missing group gives false. The defaults
    /// constructor and the three-argument GetSettingsData both rely on it.
    /// </summary>
    public bool CheckSettingsDataExists(string sName, string sProperty)
    {
      bool bRet = false;
      foreach (SettingsData current in Settings)
      {
        if (current.Name == sName)
        {
          bRet = current.PropertyExists(sProperty);
          break;
        }
      }
      return bRet;
    }

    /// <summary>
    /// Replaces rather than merges: an existing group with this name has its whole Properties list
    /// swapped for props, which drops any property not in it. The list object itself is stored, so
    /// later changes the caller makes to props also show up in this group.
    /// </summary>
    public void AddSettingsData(string sName, List<PropertySetting> props )
    {
      SettingsData data = null;
      foreach (SettingsData current in Settings)
      {
        if (current.Name == sName)
        {
          data = current;
          break;
        }
      }
      if (null == data)
      {
        data = new SettingsData(sName);
        data.Properties = props;
        Settings.Add(data);
      }
      else
      {
        data.Properties = props;
      }
    }

    /// <summary>
    /// Create a new or modify an existing group of properties
    /// </summary>
    /// <param name="sName"></param>
    /// <param name="prop"></param>
    public void AddSettingsData(string sName, PropertySetting prop)
    {
      SettingsData data = null;
      foreach (SettingsData current in Settings)
      {
        if (current.Name == sName)
        {
          data = current;
          break;
        }
      }
      if (null == data)
      {
        data = new SettingsData(sName);
        data.AddProperty(prop.Name, prop.Description, prop.Value, prop.PreviousVersionValues, prop.Serialise);
        Settings.Add(data);
      }
      else
      {
        data.AddProperty(prop.Name, prop.Description, prop.Value, prop.PreviousVersionValues, prop.Serialise);
      }
    }

    /// <summary>
    /// Behaves like the list overload of AddSettingsData: the group is created when absent, or its
    /// Properties are replaced by p when present. Nothing is written to disk.
    /// </summary>
    public void SetSettingsData( string sName, List<PropertySetting> p)
    {
      SettingsData data = null;
      foreach (SettingsData current in Settings)
      {
        if (current.Name == sName)
        {
          data = current;
          break;
        }
      }
      if (null == data)
      {
        data = new SettingsData(sName);
        data.Properties = p;
        Settings.Add(data);
      }
      else
      {
        data.Properties = p;
      }
    }

    /// <summary>
    /// Changes memory only; SaveSettingsData is the variant that also writes the file. A missing
    /// group is created first, and then SetProperty applies the value.
    /// </summary>
    public void SetSettingsData( string sName, string sPropertyName, string sPropertyValue)
    {
      SettingsData data = null;
      foreach (SettingsData current in Settings)
      {
        if (current.Name == sName)
        {
          data = current;
          break;
        }
      }
      if (null == data)
      {
        data = new SettingsData(sName);
        data.SetProperty( sPropertyName, sPropertyValue);
        Settings.Add(data);
      }
      else
      {
        data.SetProperty( sPropertyName, sPropertyValue);
      }
    }

    /// <summary>
    /// Same replacement as SetSettingsData, followed by Save of the whole instance, so any other
    /// unsaved in-memory changes on this object are written at the same time.
    /// </summary>
    public void SaveSettingsData( string sName, List<PropertySetting> p)
    {
      SettingsData data = null;
      foreach (SettingsData current in Settings)
      {
        if (current.Name == sName)
        {
          data = current;
          break;
        }
      }
      if (null == data)
      {
        data = new SettingsData(sName);
        data.Properties = p;
        Settings.Add(data);
      }
      else
      {
        data.Properties = p;
      }
      // Save it 
      Save();
    }

    /// <summary>
    /// Each call serialises and rewrites the entire file, so setting several values this way
    /// performs one full write per value.
    /// </summary>
    public void SaveSettingsData( string sName, string sPropertyName, string sPropertyValue)
    {
      SettingsData data = null;
      foreach (SettingsData current in Settings)
      {
        if (current.Name == sName)
        {
          data = current;
          break;
        }
      }
      if (null == data)
      {
        data = new SettingsData(sName);
        data.SetProperty( sPropertyName, sPropertyValue);
        Settings.Add(data);
      }
      else
      {
        data.SetProperty( sPropertyName, sPropertyValue);
      }
      // Save it 
      Save();
    }

    /// <summary>
    /// Comparer that puts instance names containing "IXMEBEX" first. Among those, the higher
    /// trailing number comes first, and a suffix that does not parse counts as 0. For example,
    /// "IXMEBEX2" sorts before "IXMEBEX", since 2 &gt; 0. When neither name contains "IXMEBEX", the
    /// result is 1.
    /// </summary>
    private static int CompareIxmebexInstanceByVersion(string x, string y)
    {
      int nRetCode = 1;
      try
      {
        if ((true == x.Contains("IXMEBEX")) && (true == y.Contains("IXMEBEX")))
        {
          int nXVersion;
          // TryParse leaves 0 in the out value when the text left after removing the marker is
          // empty or not a number; for example, both "IXMEBEX" and "IXMEBEXDEV" count as 0.
          int.TryParse(x.Replace("IXMEBEX", ""), out nXVersion);
          int nYVersion;
          int.TryParse(y.Replace("IXMEBEX", ""), out nYVersion);
          // The two assignments run in order: equal numbers set 0, then a larger x overrides with
          // -1, and a smaller x keeps the initial 1. Example: "IXMEBEX1" against "IXMEBEX3" gives
          // 1, so "IXMEBEX3" sorts first.
          nRetCode = (nXVersion == nYVersion) ? 0 : nRetCode;
          nRetCode = (nXVersion > nYVersion) ? -1 : nRetCode;
        }
        else if ((true == x.Contains("IXMEBEX")))
        {
          nRetCode = -1;
        }
      }
      catch (Exception e)
      {
        WindowsEvent.Log(e);
      }
      return nRetCode;
    }

    /// <summary>
    /// Returns the first running SQL Server instance in sorted order. Otherwise it returns the last
    /// listed instance whose startup type is known and not Disabled. If none qualifies, or the
    /// registry holds no instances, it returns "IXMEBEX".
    /// </summary>
    public string GetSQLServerInstanceName()
    {
      string strInstanceName = "IXMEBEX";
      try
      {
        // retrieve all SQL Server instances available
        string strRegistryPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
        List<string> SQLServerInstanceList = new List<string>();
        List<int> portList = new List<int>();
        // The helper fills the instance list and a port list that is not read here, and returns a
        // count; a count of zero leaves the default name in place.
        if (0 < RegistryHelper.GetValueNamesFrom32n64BitReg(Microsoft.Win32.RegistryHive.LocalMachine, strRegistryPath, SQLServerInstanceList, portList))
        {
          SQLServerInstanceList.Sort(new Comparison<string>(CompareIxmebexInstanceByVersion));
          foreach (string SQLServerInstance in SQLServerInstanceList)
          {
            // Named SQL Server instances run as Windows services called MSSQL$ followed by the
            // instance name. That service name is used both for the status query and for the
            // registry lookup of the startup type.
            string strSQLServerInstanceServiceName = "MSSQL$" + SQLServerInstance;
            System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController(strSQLServerInstanceServiceName);
            eSvcStartupType svcStartType = GetServiceStartupType( strSQLServerInstanceServiceName );
            bool bRunning;
            // Reading Status for a service that is not installed throws InvalidOperationException.
            // The catch below then ends the whole scan and returns whichever name was chosen
            // before that instance.
            using (sc)
            { bRunning = sc.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Running); }
            if (bRunning)
            {
              strInstanceName = SQLServerInstance;
              break;
            }
            else 
            {
              // A stopped instance takes over the choice unless its startup type is Undefined or
              // Disabled, and the loop continues, so a running instance later in the sorted list
              // still replaces it and ends the loop.
              switch (svcStartType)
              {
                case eSvcStartupType.Undefined:
                  break;
                case eSvcStartupType.Disabled:
                  break;
                default:
                  strInstanceName = SQLServerInstance;
                  break;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        WindowsEvent.Log(e);
      }
      return strInstanceName; 
    }

    /// <summary>
    /// Values are cast straight from a service's Start registry value, so each name stands only for
    /// its number. A Start value outside 0 to 4 becomes an unnamed enum value, which the switch in
    /// GetSQLServerInstanceName accepts through its default branch.
    /// </summary>
    public enum eSvcStartupType : int
    {
      Undefined = 0
      , AutomaticDelayed = 1
      , Automatic = 2
      , Manual = 3
      , Disabled = 4
    }

    /// <summary>
    /// Opens the service's key under HKEY_LOCAL_MACHINE read-only. A missing key, a missing Start
    /// value (read as the -1 fallback) or any exception, including a non-numeric value in
    /// Convert.ToInt32, gives Undefined; any other number is cast to the enum.
    /// </summary>
    private eSvcStartupType GetServiceStartupType(string sServiceName)
    {
      eSvcStartupType retStartupType = eSvcStartupType.Undefined;
      try
      {
        int nStartupType = -1;
        Microsoft.Win32.RegistryKey pSvcKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + sServiceName, false);
        if (null != pSvcKey)
        {
          nStartupType = Convert.ToInt32(pSvcKey.GetValue("Start", -1));
          // The key is closed only when it was opened; if GetValue or the conversion throws first,
          // the catch returns Undefined without reaching this call.
          pSvcKey.Close();
        }
        // Validate
        if (-1 == nStartupType)
        {
          retStartupType = eSvcStartupType.Undefined;
        }
        else
        {
          retStartupType = (eSvcStartupType)nStartupType;
        }
      }
      catch (Exception)
      {
        retStartupType = eSvcStartupType.Undefined;
      }
      return retStartupType;
    }

    #region private_variables

    /// <summary>
    /// The cache that Open returns. Only Open sets it, and it stays null until the first call;
    /// being static, it is never part of the XML.
    /// </summary>
    private static ApplicationSerializer s_ApplicationSerializer = null;
    #endregion

    #region public_variables


    /// <summary>
    /// The only member XmlSerializer writes and reads, being public and non-static. Every lookup
    /// here stops at the first group with a matching name, so a later group with the same name is
    /// never read or updated by these methods.
    /// </summary>
    public List<SettingsData> Settings = new List<SettingsData>();
    #endregion
  }
  #endregion
}
