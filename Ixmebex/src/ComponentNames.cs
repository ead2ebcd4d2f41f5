/*
 * Holds, as shared static strings, the dotted namespace-and-class names of the system's core
 * components and managers, plus the XML element name for job-specific UI settings. The fields are
 * static but not readonly, so any assignment changes the value that all code in the process sees.
 */
using System;


namespace Ixmebex
{
    public class ComponentNames
    {
        /// <summary>
        /// Creating an instance adds nothing, since every member is static and is read through the
        /// class name.
        /// </summary>
        public ComponentNames()
        {
        }

        /// <summary>
        /// Each name is only a string; nothing here checks that a matching type exists, so renaming
        /// a type does not update these values.
        /// </summary>
        public static String DeviceManagerCoreName = "Ixmebex.DeviceManager.DeviceManagerCore";
        public static String SystemManagerCoreName = "Ixmebex.SystemManager.SystemManagerCore";
        public static String LoggerCoreName        = "Ixmebex.NLogger.LoggerCore";
        public static String TrackerCoreName       = "Ixmebex.NTracker.TrackerCore";
        public static String SchedulerCoreName      = "Ixmebex.Scheduler.SchedulerCore";
        public static String RemoteControlCoreName = "Ixmebex.RemoteControl.RemoteControlCore";
        public static String EnvironmentalManagerName = "Ixmebex.Environmental.EnvironmentalManager";
        public static String LoggerAdminName = "Ixmebex.NLogger.Admin.LoggerAdmin";
        public static String LoggerRepositoryName = "Ixmebex.NLogger.Repository.LoggerRepository";
        public static String ObservationManagerName = "Ixmebex.TrackerObservations.ObservationManager";
        public static String ReferenceFrameManagerName = "Ixmebex.NReferenceFrame.ReferenceFrameManager";
        public static String FilterManagerName = "Ixmebex.FilterMgr.FilterManager";
      
        //This is the XML element name holding the job specific UI Settings
        public static String s_sUISettingsXMLElementName = "JobSpecificUISettings";
    }
}
