using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.IO;
using Ixmebex.Security;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using Ixmebex.Helpers;

namespace Ixmebex
{
    public class ProductSettings
    {
        private ProductSettings()
        {
        }

        /// <summary>
        /// This attribute is set as Marksman, Ranger2 from the App.config file.
        /// Do NOT modify unless you want to start an application under a different
        /// deployed setting.
        /// Ranger2 version 6.2 follows the same deployed mechanism as Ranger2 version 5
        /// </summary>
        public static eDeNovoProductType s_ApplicationStartupType = eDeNovoProductType.DENOVO_UNKNOWN;

        /// <summary>
        /// This structure stores product settings and differentiates
        /// Rangers from each other and include information on which beacons
        /// the software is supporting.
        /// </summary>
        private static DeNovo s_DeNovoDongleSettings = default(DeNovo);

        public static string OperatingSystem = GetOperatingSystem();

        private static string s_ModuleName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);

        private static string s_ImageURIbase = "pack://application:,,,/" + s_ModuleName + ";component/Images/";

        /// <summary>
        /// GetOperatingSystem
        /// </summary>
        /// <returns>System.String</returns>
        private static string GetOperatingSystem()
        {
            System.OperatingSystem os = System.Environment.OSVersion;
            System.Version v = os.Version;

            String osNum = "Windows7";
            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    {
                        switch (v.Minor)
                        {
                            case 0: osNum = "95"; break;
                            case 10: if (v.Revision.ToString() == "2222A") { osNum = "98SE"; } else { osNum = "98"; } break;
                            case 90: osNum = "Me"; break;
                        }
                        break;
                    }
                case PlatformID.Win32NT:
                    {
                        switch (v.Major)
                        {
                            case 3: osNum = "NT 3.51"; break;
                            case 4: osNum = "NT 4.0"; break;
                            case 5: if (v.Minor == 0) { osNum = "2000"; } else { osNum = "XP"; } break;
                            case 6: if (v.Minor == 0) { osNum = "Vista"; } else { osNum = "Windows7"; } break;
                        }
                        break;
                    }
            }
            if (File.Exists("C:\\OS.txt"))
            {
                string[] inFile = File.ReadAllLines("C:\\OS.txt");
                if (inFile.Length > 0)
                {
                    string line = inFile[0];
                    line = line.Trim();
                    if (!string.IsNullOrEmpty(line))
                    {
                        osNum = line;
                    }
                }
            }
            return osNum;
        }

        public static bool Windows7orLater
        {
            get
            {
                return ProductSettings.OperatingSystem == "Windows7";
            }
        }

        /// <summary>
        /// The dongle settings which determine what features are available to the
        /// software.
        /// </summary>
        public static DeNovo DeNovoDongleSettings
        {
            get
            { 
                return s_DeNovoDongleSettings;
            }
            set
            {
                s_DeNovoDongleSettings = value;
            }
        }

        public static int GetDeNovoDongleSettingsHashCode()
        { 
            return s_DeNovoDongleSettings.GetHashCode();
        }

        public static eDeNovoProductType ApplicationStartupType
        { 
            set{
                 s_ApplicationStartupType = value;
               }
            get{
                return s_ApplicationStartupType;
               }
        }

        public static string Name
        { 
            get
            {
                return EnumSupport.GetDescriptionAttributeFromEnumValue( s_DeNovoDongleSettings.DeNovoType );
            }
        }
    
        public static eDeNovoProductType DeNovoType
        {
            get { return ProductSettings.s_DeNovoDongleSettings.DeNovoType; } 
        }

        public static string InstallName
        {
            get
            {
                String productString = String.Empty;
                switch( s_ApplicationStartupType )
                {
                    case eDeNovoProductType.DENOVO_MARKSMANLUSBL:
                        productString = "Marksman";
                    break;

                    case eDeNovoProductType.DENOVO_RANGER2:
                        productString = "Ranger2";
                        break;

                    case eDeNovoProductType.DENOVO_UNKNOWN:
                    default:
                        productString = "Unknown";
                    break;
                }
                return productString;
            }
        }

        public static Icon Icon
        {
            get
            {
                ResourceManager rm = new ResourceManager( "Ixmebex.Resources", Assembly.GetExecutingAssembly() );
                System.Drawing.Icon icon = null ;
                switch( s_ApplicationStartupType )
                {
                    case eDeNovoProductType.DENOVO_MARKSMANLUSBL:
                        icon = (System.Drawing.Icon) rm.GetObject( "MarksmanLUSBL" );
                        break;
                    case eDeNovoProductType.DENOVO_RANGER2:
                        icon = (System.Drawing.Icon) rm.GetObject( "Ranger2" );
                        break;
                    case eDeNovoProductType.DENOVO_UNKNOWN:
                    default:
                         icon = (System.Drawing.Icon) rm.GetObject( "Unknown" );
                         break;
                }
                return icon;
            }
        }

        public static Image SplashImage
        {
            get
            {
                ResourceManager rm = new ResourceManager( "Ixmebex.Resources", Assembly.GetExecutingAssembly() );
                Image image = null;

                switch (s_ApplicationStartupType)
                {
                    case eDeNovoProductType.DENOVO_UNKNOWN:
                        image = (System.Drawing.Image)rm.GetObject("UnknownSplashScreen500x360");
                        break;
                    case eDeNovoProductType.DENOVO_MARKSMANLUSBL:
                        image = (System.Drawing.Image)rm.GetObject("MarksmanLUSBLSplashScreen500x360");
                        break;
                    case eDeNovoProductType.DENOVO_RANGER2:
                        image = (System.Drawing.Image)rm.GetObject("Ranger2SplashScreen500x360");
                        break;
                }
                return image;
            }
        }

        public static BitmapImage WpfSplashWindowImage
        {
            get
            {
                BitmapImage image = null;

                switch (s_ApplicationStartupType)
                {
                    case eDeNovoProductType.DENOVO_UNKNOWN:
                        {
                        image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(s_ImageURIbase + "UnknownSplashScreen600x450.png");
                        image.EndInit();
                        }
                        break;

                    case eDeNovoProductType.DENOVO_MARKSMANLUSBL:
                        {
                        image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(s_ImageURIbase + "MarksmanSplashScreen600x450.png");
                        image.EndInit();
                    }
                        break;

                    case eDeNovoProductType.DENOVO_RANGER2:
                        image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(s_ImageURIbase + "Ranger2SplashScreen600x450.png");
                        image.EndInit();
                        break;
                }
                return image;
            }
        }

        /// <summary>
        /// Gets the combination of beacons and other options that make up a Ranger2 LUSBL variant
        /// Multi-purpose Transceiver (MpT) : (1) uses cyan Ranger 2 LUSBL logo (2) USBL Tx/Rx variant which includes 1 DPT and 5 DPTi targets, compatt 5 and Gyrocompatt. Gyrocompatt
        /// has been upgraded like the HPR i.e Long range: 8-12km, FwSpd: 500 bd, Fast rate: 2, 500ms
        /// </summary>
        /// <returns>
        /// True : if MpT 
        /// False: if otherwise
        /// </returns>
        public static bool IsRanger2USBL()
        {
            return (( ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2LUSBL   ) || 
                    ( ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2  ));
        }

        /// <summary>
        /// Gets the combination of beacons and other options that make up a Ranger2 Pro
        /// High Performance Reliable (HPR) : (1) uses purple Ranger 2 Pro logo (2) HPR Tx/Rx variant which includes 1 DPT and 5 DPTi targets, compatt 5 and Gyrocompatt. Gyrocompatt
        /// has been upgraded Long range: 8-12km, FwSpd: 500 bd, Fast rate: 2, 500ms
        /// </summary>
        /// <returns>
        /// True : if HPR 
        /// False: if otherwise
        /// </returns>
        public static bool IsRanger2Pro()
        {
            return ( ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2PRO );
        }

        public static bool IsRanger2DP()
        {
            return (ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_DP);
        }
        /// <summary>
        /// Gets the combination of beacons and other options that make up a Ranger2 Mini
        /// </summary>
        /// <returns>
        /// True : if Ranger 2 Mini
        /// False: if otherwise
        /// </returns>
        public static bool IsRanger2MiniOrMicro()
        {
            return IsRanger2Mini() || IsRanger2Micro();
        }

        public static bool IsRanger2Mini()
        {
            return (( ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI        ) || 
                    ( ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_LP     ) || 
                    ( ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_HF     ) || 
                    ( ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_ESH    ) ||                     
                    ( ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_NSH    )); 
        }

        public static bool IsRanger2Micro()
        {
            return (ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MICRORANGER ||
                    ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MICRORANGER_PLUS);
        }

        public static bool IsRanger2MiniHF()
        {
            return (ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_HF);
        }

        public static bool IsRanger2Robotics()
        {
            return ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_ESH   ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_NSH;
        }

        public static bool IsRanger2DualRedundant()
        { 
            return false;
        }

        public static bool IsRanger2ProDualRedundant()
        {
            return false;
        }

        /// <summary>
        /// Gets the combination of beacons and other options that make up a Ranger2 Lite
        /// Rapid Subsea (RS) : (1) uses red Ranger 2 Lite logo (2) HPR Tx/Rx variant which includes 1 DPT and 5 DPTi targets, compatt 5 and Gyrocompatt
        /// ( yes! even Gyrocompatt w 5G performance ). In addition to that it doesn't support DP.
        /// </summary>
        /// <returns>
        /// True : if Rapid Subsea 
        /// False: if otherwise
        /// </returns>
        public static bool IsRanger2Lite()
        {
            return (ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2LITE  );
        }

        public static bool IsRanger2MiniWithESH()
        {
            bool bMini_ESH_SpatialVariant = false;

#if !MINI_ESH
            bMini_ESH_SpatialVariant = true;
#endif//MINI_ESH
            return (IsRanger2MiniOrMicro()) &&  
                   ( bMini_ESH_SpatialVariant );
        }

        public static bool IsRanger2MiniWithNSH()
        {
            bool bMini_NSH_SpatialVariant = false;
#if MINI_NSH
            bMini_NSH_SpatialVariant = true;
#endif//MINI_NSH
            return (IsRanger2MiniOrMicro()) &&  
                   ( bMini_NSH_SpatialVariant );
        }

        /// <summary>
        /// Gets the combination of beacons and other options that make up a Marksman
        /// </summary>
        /// <returns>
        /// True : if Marksman 
        /// False: if otherwise
        /// </returns>
        public static bool IsMarksman()
        {
            return ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_MARKSMANLUSBL ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_MARKSMAN ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_MARKSMAN_KINGFISH ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_MARKSMAN_MACE;
        }

        public static bool IsRanger2OBC5G()
        {
            return (ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2OBC5G);
        }

        public static bool IsRanger2OBC6G()
        {
            return ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2OBC6G;
        }

        public static bool IsRanger2Survey()
        {
            return (ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_SURVEY);
        }
        
        public static bool SupportsResponders()
        {
            return !IsRanger2Micro(); // uCR does not support Responders
        }

        /// <summary>
        /// Gets a flag indicating whether the user has the Average Fix tool.
        /// supportsAverageFix
        /// 
        /// @return True if the user has the Average Fix tool.
        /// </summary>
        public static bool SupportsAverageFixTool()
        {
            return ProductSettings.s_DeNovoDongleSettings.AverageFixTool;
        }


        public static bool SupportsBeaconSensorMonitoring()
        {
            return (!ProductSettings.IsRanger2OBC5G() && !ProductSettings.IsRanger2OBC6G() && !ProductSettings.IsRanger2MiniOrMicro() );
        }

        /// <summary>
        /// Gets a flag indicating whether the user has OBC Communications support.
        /// supportsOBC
        /// 
        /// @return True if the user has OBC Communications support.
        /// </summary>
        public static bool SupportsOBC()
        {
            return ProductSettings.s_DeNovoDongleSettings.OBC;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Long-Range Monitoring frequency support.
        /// supportsLMF
        /// 
        /// @return True if the user has Long-Range monitoring support.
        /// </summary>
        public static bool SupportsLMF()
        {
            return ProductSettings.s_DeNovoDongleSettings.FrequencyBandLMF;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Medium-Range Monitoring frequency support.
        /// supportsMF
        /// 
        /// @return True if the user has MF monitoring support.
        /// </summary>
        public static bool SupportsMF()
        {
            return ProductSettings.s_DeNovoDongleSettings.FrequencyBandMF;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has High-Frequency Monitoring support.
        /// supportsHF()
        /// 
        /// @return True if the user has HF monitoring support.
        /// </summary>
        public static bool SupportsHF()
        {
            return ProductSettings.s_DeNovoDongleSettings.FrequencyBandHF;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has USBL support.
        /// supportsUSBL
        /// 
        /// @return True if the user has USBL support.
        /// </summary>
        public static bool SupportsUSBL()
        {
            return ProductSettings.s_DeNovoDongleSettings.USBL;
        }

        /// <summary>
        /// Gets a flag indicating whether the user can use the ArrayPlanner tool.
        /// supportsArrayPlanner
        /// 
        /// @return True if the user can use the ArrayPlanner tool.
        /// </summary>
        public static bool SupportsArrayPlanner()
        {
            return ProductSettings.s_DeNovoDongleSettings.LUSBL;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has LUSBL support.
        /// 
        /// @return True if the user has LUSBL support.
        /// </summary>
        public static bool SupportsLUSBL()
        {
            return ProductSettings.s_DeNovoDongleSettings.LUSBL;
        }

        public static bool SupportsDPFixedFlag()
        {
            return ProductSettings.s_DeNovoDongleSettings.DPFixedFlag;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has MRAMS support.
        /// supportsMRAMS
        /// 
        /// @return True if the user has MRAMS support.
        /// </summary>
        public static bool SupportsMRAMS()
        {
            return ProductSettings.s_DeNovoDongleSettings.MRAMS;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Geodesy support.
        /// supportsGeodesy
        /// 
        /// @return True if the user has Geodesy support.
        /// </summary>
        public static bool SupportsGeodesy()
        {
            return ProductSettings.s_DeNovoDongleSettings.Geodesy;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Third Party Attitude Tab
        /// for Gyrocompatt, HPT, GDT, and Transceiver.
        /// supportsThirdPartyAttitude()
        /// 
        /// @return True if the user has Third Party Attitude support.
        /// </summary>
        public static bool SupportsThirdPartyAttitude()
        {
            return ProductSettings.s_DeNovoDongleSettings.ThirdPartyAttitude;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Survey Support.
        /// supportsSurvey
        /// 
        /// @return True if the user has Survey support.
        /// </summary>
        public static bool SupportsSurvey()
        {
            return ProductSettings.s_DeNovoDongleSettings.Survey;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Riser Profiling Support.
        /// supportsRiser
        /// 
        /// @return True if the user has Riser Profiling support.
        /// </summary>
        public static bool SupportsRiserProfiling()
        {
            return ProductSettings.s_DeNovoDongleSettings.RiserProfiling;
        }

        public static bool SupportsGyroHPT()
        {
            return ProductSettings.IsMarksman() ||
                   ProductSettings.IsRanger2USBL() ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2OBC6G ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2LITE ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2PRO ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2HPR ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_SURVEY ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_DP;
        }

        public static bool SupportsTransceiverHPT()
        {
            return ProductSettings.IsMarksman() ||
                   ProductSettings.IsRanger2USBL() ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2OBC6G ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2LITE ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2PRO ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2HPR ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_SURVEY ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_DP;
        }

        public static bool SupportsGyroGDT()
        {
            return ProductSettings.IsMarksman() ||
                   ProductSettings.IsRanger2USBL() ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2LITE ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2PRO ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2HPR ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_SURVEY ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_DP;
        }

        public static bool SupportsTransceiverGDT()
        {
            return ProductSettings.IsMarksman() ||
                   ProductSettings.IsRanger2USBL() ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2LITE ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2PRO ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2HPR ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_SURVEY ||
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2_DP;
        }

        /// <summary>
        /// HPT 3000 = (1) 36kg housing, 6 RX slots, 3/2 (3000/300) Tx power and 3() pressure only (2) HPT Tx/Rx variant
        /// which includes Transceiver HPT 3000, Gyrocompatt ( 100m: FwSpd: 500bd, Fast Rate: 1, 500ms ) and compatt. DPT, DPTi, Transceiver Scout communication over the Rx
        /// </summary>
        /// <returns></returns>
        public static bool SupportsTransceiverHPT3000()
        {
            return ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI                   ||   
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_LP                ||                  
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_ESH               ||                   
                   ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MINI_NSH ;
        } 

        public static bool SupportsTransceiverMicroRanger()
        {
            return
                ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MICRORANGER ||
                ProductSettings.s_DeNovoDongleSettings.DeNovoType == eDeNovoProductType.DENOVO_RANGER2MICRORANGER_PLUS;
        }


        /// <summary>
        /// HPT 2000 = (1) 20kg housing, 4 RX slots, 2 (2000) Tx power and 2() pressure only ( no depth ) sensors
        /// </summary>
        /// <returns></returns>
        public static bool SupportsTransceiverHPT2000()
        {
            return IsRanger2MiniHF();
        }

        /// <summary>
        /// Scout = OBC variant so it comes with default compatt (binary communication protocol), GDT, sensors and oem spatial solution. It can communicate over RX.
        /// </summary>
        /// <returns></returns>
        public static bool SupportsTransceiverScout_GDT()
        {
            return ProductSettings.IsRanger2OBC5G();
        }

        /// <summary>
        /// Returns whether the transceiver beacon of Rovnav 6 is supported or not  
        /// </summary>
        /// <returns>Returns true if more than one transceiever is supported</returns>
        public static bool SupportsRovNav6Transceiver()
        { 
            return ProductSettings.MaximumNumberOfTransceiversSupported() > 1;
        }

        /// <summary>
        /// Returns whether the transceiver beacon of Rovnav 5 is supported or not  
        /// </summary>
        /// <returns>Returns true if more than one transceiever is supported</returns>
        public static bool SupportsRovNav5Transceiver()
        { 
            return ProductSettings.MaximumNumberOfTransceiversSupported() > 1;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Replay Support
        /// supportsReplay
        /// 
        /// @return True if the user has Replay support.
        /// </summary>
        public static bool SupportsReplay()
        {
            return ProductSettings.s_DeNovoDongleSettings.Replay;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Reprocess Support
        /// supportsReprocess
        /// 
        /// @return True if the user has Reprocess support.
        /// </summary>
        public static bool SupportsReprocess()
        {
            return ProductSettings.s_DeNovoDongleSettings.Reprocess;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has LBL Support.
        /// supportsLBL
        /// 
        /// @return True if the user has LBL support.
        /// </summary>
        public static bool SupportsLBL()
        {
            return ProductSettings.s_DeNovoDongleSettings.LBL;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Multiple Users Support.
        /// supportsMultiUser
        /// 
        /// @return True if the user has Multiple User support.
        /// </summary>
        public static bool SupportsMultiUser()
        {
            return ProductSettings.s_DeNovoDongleSettings.MultiUser;
        }

        public static bool SupportsRawData()
        {
            return ProductSettings.s_DeNovoDongleSettings.RawData;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has multiple Multiple Job support,
        /// or a flag to show if we are on a locked single job iedition.
        /// supportsMultipleJobs()
        /// 
        /// @return True if the user has multiple job support.
        /// </summary>
        public static bool SupportsMultipleJobs()
        {
            return !ProductSettings.s_DeNovoDongleSettings.SingleJobOnly;
        }

        public static bool SupportsFrameOfReference()
        {
            return ProductSettings.s_DeNovoDongleSettings.ShowReferenceFrames;
        }

        public static bool SupportsTelemetryTracking
        {
            get
            { 
                return ProductSettings.s_DeNovoDongleSettings.TelemetryTracking || (ProductSettings.IsRanger2Micro() && ProductSettings.SupportsEngineering);
            }
        }

        public static bool SupportsDualRedundancy()
        {
            return false; // No longer used
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Multiple Mobile Beacons Group Support.
        /// 
        /// @return True if the user has Multiple Mobile Beacons Group support.
        /// </summary>
        public static bool SupportsUserDefinedMobileBeaconGroups()
        {
            return (ProductSettings.IsMarksman() ||
                   ProductSettings.IsRanger2Pro() ||
                   ProductSettings.IsRanger2Survey());
        }

        public static bool SupportsGyroCompatt()
        {
            return ProductSettings.s_DeNovoDongleSettings.GC6Beacon &&
                   ProductSettings.s_DeNovoDongleSettings.GC5Beacon;
        }

        public static bool SupportsGyroCompatt6()
        {
            return ProductSettings.s_DeNovoDongleSettings.GC6Beacon;
        }

        public static bool SupportsGyroCompatt5()
        {
            return ProductSettings.s_DeNovoDongleSettings.GC5Beacon;
        }

        /// <summary>
        /// Gets a flag indicating whether the user has Navigation Beacons TYpe Support.
        /// supportsNav
        /// 
        /// @return True if the user has navigation beacon support.
        /// </summary>
        public static bool SupportsVehicleReferencePoints()
        {
            return ProductSettings.s_DeNovoDongleSettings.VehicleReferencePoints;
        }

        /// <summary>
        /// CIS = Coherent Interference Suppression : for generic graph plotting use cases,
        /// maintain for OMEGA / ROVNAV.
        /// </summary>
        /// <returns></returns>
        public static bool SupportsCIS()
        {
            return ProductSettings.s_DeNovoDongleSettings.CIS;
        }

        /// <summary>
        /// Gets the maximum number of Transceivers supported on a chart.
        /// maximumTransceivers
        /// 
        /// @return The maximum number of Transceivers supported on a chart.
        /// </summary>
        public static uint MaximumNumberOfTransceiversSupported()
        {
            return ProductSettings.s_DeNovoDongleSettings.MaxTcvrNum;
        }

        /// <summary>
        /// Gets the maximum number of Vehicles supported in a job.
        /// maximumVehicles
        /// 
        /// @return The maximum number of vehicles that this software configuration supports.
        /// </summary>
        public static uint MaximumNumberOfVehiclesSupported()
        {
            return ProductSettings.s_DeNovoDongleSettings.MaxVehicleNum;
        }
        public static uint MaximumNumberOfBeaconsSupported()
        {
            return ProductSettings.s_DeNovoDongleSettings.MaxTargets;
        }

        public static bool SupportsWSMNonQuicksetChannels()
        {
            return true;
        }

        /// <summary>
        /// Prevents deployed software on RTU from turning off Mobile Tracking.
        /// Set TRUE for Marksman applications
        /// </summary>
        /// <returns></returns>
        public static bool RequiresPermanentPower()
        {
            return (ProductSettings.IsMarksman()    ||
                    ProductSettings.IsRanger2Pro()  ||
                    ProductSettings.IsRanger2Survey());
        }

        public static bool SupportsBackdrops
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.ChartBackdrops;
            }
        }

        public static bool SupportsEngineering
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.Engineering;
            }
        }

        public static bool SupportsPCSerialPorts
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.PCSerialPorts;
            }
        }

        public static bool SupportsUDP
        {
            get 
            { 
                return ProductSettings.s_DeNovoDongleSettings.UDP; 
            }
        }

        public static bool SupportsHPRBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.HPRBcn;
            }
        }

        public static bool SupportsDPTiBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.DPTiBeacon;
            }

        }

        public static bool SupportsDPT6iBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.DPT6iBeacon;
            }

        }

        public static bool SupportsDPT6Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.DPT6Beacon;
            }

        }

        public static bool SupportsDPTBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.DPTBeacon;
            }

        }

        public static bool SupportsCompatt6Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.C6Beacon;
            }

        }

        public static bool SupportsCompatt5Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.C5Beacon;
            }

        }

        /// <summary>
        /// Gets a flag indicating whether the user has support for WSM6 Beacons.
        /// supportsWSMBeacons
        /// 
        /// @return True if the user has support for WSM6 beacons.
        /// </summary>
        public static bool SupportsWSM6Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.WSM6Beacon;
            }

        }

        /// <summary>
        /// Gets a flag indicating whether the user has support for WSM6+ Beacons.
        /// supportsWSM6PlusBeacons
        /// 
        /// @return True if the user has support for WSM6+ beacons.
        /// </summary>
        public static bool SupportsWSM6PlusBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.WSM6PlusBeacon;
            }
        }

        /// <summary>
        /// Gets a flag indicating whether the user has support for WSM Beacons.
        /// supportsWSMBeacons
        /// 
        /// @return True if the user has support for WSM beacons.
        /// </summary>
        public static bool SupportsWSMBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.WSMBeacon;
            }

        }
        public static bool SupportsWMTBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.WMTBeacon;
            }
        }

        public static bool SupportsPVTBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.PVTBeacon;
            }
        }

        public static bool SupportsNano6Responder
        {
            get
            {
                return false;
            }
        }

        public static bool SupportsNano6Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.Nano6Beacon;
            }
        }
        public static bool SupportsAvtrak6NanoBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.Avtrack6NanoBeacon;
            }
        }
        public static bool SupportsSSTBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.SSTBeacon;
            }
        }
        public static bool SupportsOBCBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.OBCBeacon;
            }
        }
        public static bool SupportsPGTBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.PGTBeacon;
            }
        }

        // the AODC also uses the Nano filtering mechanism so if at all it is permissible in the short term
        // to have AODC over Micro then carry on with the sub-optimal feature. To change this requires the 
        // implementation of a filtering mechanism per transponder class or each class getting its own
        // set of filters.
        public static bool SupportsAODCBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.AODCBeacon && !ProductSettings.IsRanger2Micro(); 
            }
        }
        public static bool SupportsBPTBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.BPTBeacon;
            }
        }
        public static bool SupportsAvTrak2Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.AvTrak2Beacon;
            }
        }
        public static bool SupportsAvTrak6Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.AvTrak6Beacon;
            }
        }

            /// <summary>
            /// RovNav6 transceiver is the one that was designed for NaviTrak type of responder. It requires NaviTrak
            /// responders and multiple gyrocompatt transceiver for trunked positioning
            /// </summary>
        public static bool SupportsRovNav6Beacon
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.RovNav6Beacon;
            }
        }

        /// <summary>
        /// RovNav5 is the most expensive option Ixmebex offers for positioning in USBL mode. It requires the original
        /// gyrocompatt transceiver unit i.e. a DPT/DPTi beacon and response DPT must wait for their slot which is
        /// assigned by gyrocompatt in TDM fashion. 3-5 Hz positioning rates are achieved
        /// </summary>
        public static bool SupportsRovNav5Beacon
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.RovNav5Beacon;
            }
        }
        public static bool SupportsWRTBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.WRTBeacon;
            }
        }

        public static bool SupportsPGT6Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.PGT6Beacon;
            }
        }
        public static bool SupportsC6MegaBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.C6MegaBeacon;
            }
        }
        public static bool SupportsDMBBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.DMBeacon;
            }
        }
        public static bool SupportsSST6Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.SST6Beacon;
            }
        }
        public static bool SupportsRT6Beacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.Release6Beacon;
            }
        }
        public static bool Supports6GOemModemBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.SixGOemModem;
            }
        }
        public static bool SupportsLRTBeacons
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.LRTBeacon;
            } 
        }

        public static bool SupportsERA
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.MRAMS && ProductSettings.IsMarksman();
            }
        }

        public static bool SupportsDPTelegrams
        {
            /*@DEPRECATED property...DP telegrams for AvTrak 6 and DPT beacons*/
            get
            {
                return true;
            }
        }

        public static bool IsJobLockingEnforcedDuringTracking
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.LockJobInTracking;
            }
        }

        public static bool RequireConfirmButtonForMobileTrackingOFF
        {
            get
            {
                return ProductSettings.IsMarksman();
            }
        }

        public static bool SupportsRadarChartOnly
        {
            /*
             * @return Returns if this device runs a radar only chart without media
             * backdrops.
             */
            get
            {
                bool bret = false;

                switch (ProductSettings.s_DeNovoDongleSettings.DeNovoType)
                {
                    case eDeNovoProductType.DENOVO_RANGER2LUSBL:
                    case eDeNovoProductType.DENOVO_RANGER2:
                    case eDeNovoProductType.DENOVO_RANGER2OBC5G:
                    case eDeNovoProductType.DENOVO_RANGER2MINI:
                    case eDeNovoProductType.DENOVO_RANGER2MINI_LP:
                    case eDeNovoProductType.DENOVO_RANGER2MINI_HF:
                    case eDeNovoProductType.DENOVO_RANGER2MINI_ESH:
                    case eDeNovoProductType.DENOVO_RANGER2MINI_NSH:
                    case eDeNovoProductType.DENOVO_RANGER2LITE:
                    case eDeNovoProductType.DENOVO_RANGER2OBC6G:
                    case eDeNovoProductType.DENOVO_RANGER2MICRORANGER:
                    case eDeNovoProductType.DENOVO_RANGER2MICRORANGER_PLUS:
                        bret = true;
                        break;
                    default:
                        bret = false;
                        break;
                }
                return bret;
            }
        }

        public static bool SupportsRemoteControl
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.RemoteControl;
            }
        }

        public static bool SupportsRemoteMonitoring
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.RemoteMonitoring;
            }
        }

        public static bool SupportsPanPort
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.PanPort;
            }
        }

        public static bool Supports5G
        {
            get
            {
                return false;
            }
        }

        public static bool SupportsRoboticsPack
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.RoboticsPack;
            }
        }

        public static bool SupportsExtendedRangePack
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.ExtendedRangePack;
            }
        }


        /// <summary>
        /// Checks that the User is Logged On.
        /// Limited functionality is provided until a key is entered.
        /// Also sets a flag.
        /// checkLoggedOn
        /// 
        /// @return boolean TRUE if the user is Logged On.
        /// </summary>
        public static bool IsDongleValid
        { set; get;}

        public static bool SupportsDeploymentMachine
        {
            get
            {
                return ProductSettings.s_DeNovoDongleSettings.DeploymentMachine;
            }
        }

        /// <summary>
        /// Returns the name of this product based on the dongle settings
        /// It equals Marksman for all Marksman variants and Ranger2 for
        /// all Ranger2 variants
        /// </summary>
        /// <returns>Name of the product</returns>
        public static string GetProductName()
        {
            return GetProductNameFrom(ProductSettings.s_DeNovoDongleSettings);
        }

        /// <summary>
        /// Returns the name of a product based on the dongle settings
        /// It equals Marksman for all Marksman variants and Ranger2 for
        /// all Ranger2 variants
        /// </summary>
        /// <param name="DeNovoSettings">product settings to get the name from</param>
        /// <returns>Name of the product</returns>
        public static string GetProductNameFrom(DeNovo DeNovoSettings)
        {
            String strProductName = "unknown";
            switch (DeNovoSettings.DeNovoType)
            {
                case eDeNovoProductType.DENOVO_MARKSMAN:
                case eDeNovoProductType.DENOVO_MARKSMAN_MACE:
                case eDeNovoProductType.DENOVO_MARKSMAN_KINGFISH:
                case eDeNovoProductType.DENOVO_MARKSMANLUSBL:
                    strProductName = "Marksman";
                    break;
                //----------
                case eDeNovoProductType.DENOVO_RANGER2HPR:
                case eDeNovoProductType.DENOVO_RANGER2LUSBL:
                case eDeNovoProductType.DENOVO_RANGER2:
                case eDeNovoProductType.DENOVO_RANGER2OBC5G:
                case eDeNovoProductType.DENOVO_RANGER2LITE:
                case eDeNovoProductType.DENOVO_RANGER2PRO:
                case eDeNovoProductType.DENOVO_RANGER2ULTRA:
                case eDeNovoProductType.DENOVO_RANGER2OBC6G:
                case eDeNovoProductType.DENOVO_RANGER2MINI:
                case eDeNovoProductType.DENOVO_RANGER2MINI_LP:
                case eDeNovoProductType.DENOVO_RANGER2MINI_HF:
                case eDeNovoProductType.DENOVO_RANGER2MINI_ESH:
                case eDeNovoProductType.DENOVO_RANGER2MINI_NSH:
                case eDeNovoProductType.DENOVO_RANGER2_DP:
                case eDeNovoProductType.DENOVO_RANGER2_SURVEY:
                case eDeNovoProductType.DENOVO_RANGER2MICRORANGER:
                case eDeNovoProductType.DENOVO_RANGER2MICRORANGER_PLUS:
                    {
                        strProductName = "Ranger2";
                        break;
                    }
                default:
                    {
                        strProductName = "Unknown";
                        break;
                    }
            }
            return strProductName;
        }

        /// <summary>
        /// This function returns the max operating range.
        /// </summary>
        /// <returns>Max Operating Range possible</returns>
        public static uint GetMaximumOperatingRangePossible()
        {
            uint maxOperatingRange = 12000;
            if (ProductSettings.s_DeNovoDongleSettings.DeNovoType != eDeNovoProductType.DENOVO_UNKNOWN)
            {
                maxOperatingRange = ProductSettings.s_DeNovoDongleSettings.MaxRange;
            }
            return maxOperatingRange;
        }

        /// <summary>
        /// Returns the minimum possible range that is achievable by the products:
        /// 0m with engineering support, 25m otherwise
        /// </summary>
        /// <returns>Min Operating Range possible</returns>
        public static uint GetMinimumOperatingRangePossible()
        {
            if (ProductSettings.s_DeNovoDongleSettings.Engineering == true)
            {
                return 0;
            }
            return 25;
        }

        public static void SetDefaultProductSettings()
        { 
    
            ProductSettings.s_DeNovoDongleSettings.eType = eProductMapType.DENOVO_PRODUCT_CLASS;

            ProductSettings.s_DeNovoDongleSettings.Version = 6*100;

            ProductSettings.s_DeNovoDongleSettings.DeNovoType = eDeNovoProductType.DENOVO_MARKSMAN;

            ProductSettings.s_DeNovoDongleSettings.DeNovoKeyType = eKeyType.DENOVO_KEY_TEST;

            ProductSettings.s_DeNovoDongleSettings.ExpiryCountDown = 0;

            ProductSettings.s_DeNovoDongleSettings.LUSBL = true;
        
            ProductSettings.s_DeNovoDongleSettings.Engineering = false;

            ProductSettings.s_DeNovoDongleSettings.DualRedundant = false;

            ProductSettings.s_DeNovoDongleSettings.MRAMS = false;

            ProductSettings.s_DeNovoDongleSettings.Geodesy = false;

            ProductSettings.s_DeNovoDongleSettings.RemoteControl = true;

            ProductSettings.s_DeNovoDongleSettings.ExpiryInfo = 0;

            ProductSettings.s_DeNovoDongleSettings.Status = 0;

            ProductSettings.s_DeNovoDongleSettings.ThirdPartyAttitude = true;

            ProductSettings.s_DeNovoDongleSettings.DPINS = false;

            ProductSettings.s_DeNovoDongleSettings.ExpiryType = eExpiryType.DENOVO_EXPIRY_TYPE_NONE;

            ProductSettings.s_DeNovoDongleSettings.Survey = false;

            ProductSettings.s_DeNovoDongleSettings.RiserProfiling = true;

            ProductSettings.s_DeNovoDongleSettings.SubseaINS = false;

            ProductSettings.s_DeNovoDongleSettings.Replay = false;

            ProductSettings.s_DeNovoDongleSettings.Reprocess = false;

            ProductSettings.s_DeNovoDongleSettings.LBL = false;

            ProductSettings.s_DeNovoDongleSettings.MultiUser = false;

            ProductSettings.s_DeNovoDongleSettings.RawData = false;

            ProductSettings.s_DeNovoDongleSettings.HPRBcn = false;

            ProductSettings.s_DeNovoDongleSettings.PCSerialPorts = true;

            ProductSettings.s_DeNovoDongleSettings.MaxRange = 6000;

            ProductSettings.s_DeNovoDongleSettings.MaxTargets = 99;

            ProductSettings.s_DeNovoDongleSettings.C6Beacon = true;

            ProductSettings.s_DeNovoDongleSettings.C5Beacon = true;

            ProductSettings.s_DeNovoDongleSettings.DPT6Beacon = true;

            ProductSettings.s_DeNovoDongleSettings.DPTBeacon = true;

            ProductSettings.s_DeNovoDongleSettings.DPT6iBeacon = true;

            ProductSettings.s_DeNovoDongleSettings.DPTiBeacon = true;

            ProductSettings.s_DeNovoDongleSettings.GC6Beacon = false;

            ProductSettings.s_DeNovoDongleSettings.GC5Beacon = false;

            ProductSettings.s_DeNovoDongleSettings.WSM6Beacon = true;
            
            ProductSettings.s_DeNovoDongleSettings.WSM6PlusBeacon = true;

            ProductSettings.s_DeNovoDongleSettings.WSMBeacon = true;

            ProductSettings.s_DeNovoDongleSettings.WMTBeacon = true;

            ProductSettings.s_DeNovoDongleSettings.PVTBeacon = false;

            ProductSettings.s_DeNovoDongleSettings.NanoBeacon = true;

            ProductSettings.s_DeNovoDongleSettings.SSTBeacon = true;

            ProductSettings.s_DeNovoDongleSettings.OBCBeacon = false;

            ProductSettings.s_DeNovoDongleSettings.PGTBeacon = false;

            ProductSettings.s_DeNovoDongleSettings.AODCBeacon = true;

            ProductSettings.s_DeNovoDongleSettings.ChartBackdrops = true;

            ProductSettings.s_DeNovoDongleSettings.BPTBeacon = false;

            ProductSettings.s_DeNovoDongleSettings.AvTrak2Beacon = false;

            ProductSettings.s_DeNovoDongleSettings.AvTrak6Beacon = false;
        
            ProductSettings.s_DeNovoDongleSettings.USBL = true;
        
            ProductSettings.s_DeNovoDongleSettings.RovNav6Beacon = true;

            ProductSettings.s_DeNovoDongleSettings.RovNav5Beacon = true;

            ProductSettings.s_DeNovoDongleSettings.FrequencyBandLMF = false;

            ProductSettings.s_DeNovoDongleSettings.FrequencyBandMF = true;

            ProductSettings.s_DeNovoDongleSettings.FrequencyBandHF = false;

            ProductSettings.s_DeNovoDongleSettings.OBC = false;
            
            ProductSettings.s_DeNovoDongleSettings.LockJobInTracking = true;

            ProductSettings.s_DeNovoDongleSettings.MaxVehicleNum = 3;

            ProductSettings.s_DeNovoDongleSettings.MaxTcvrNum = 6;

            ProductSettings.s_DeNovoDongleSettings.SingleJobOnly = false;

            ProductSettings.s_DeNovoDongleSettings.LRTBeacon = false;

            ProductSettings.s_DeNovoDongleSettings.DP = true;

            ProductSettings.s_DeNovoDongleSettings.ShowReferenceFrames = true;

            ProductSettings.s_DeNovoDongleSettings.TelemetryTracking = false;

            ProductSettings.s_DeNovoDongleSettings.WRTBeacon = false;

            ProductSettings.s_DeNovoDongleSettings.PGT6Beacon = false;

            ProductSettings.s_DeNovoDongleSettings.C6MegaBeacon = false;

            ProductSettings.s_DeNovoDongleSettings.SST6Beacon = false;

            ProductSettings.s_DeNovoDongleSettings.DPFixedFlag = true;

            ProductSettings.s_DeNovoDongleSettings.Nano6Beacon = false;

            ProductSettings.s_DeNovoDongleSettings.OfficeVariant = false;

            ProductSettings.s_DeNovoDongleSettings.PanPort = false;

            ProductSettings.s_DeNovoDongleSettings.DMBeacon = false;

            ProductSettings.s_DeNovoDongleSettings.RemoteMonitoring = true;

            ProductSettings.s_DeNovoDongleSettings.UDP = true;
            
            ProductSettings.s_DeNovoDongleSettings.DeploymentMachine = true;

            ProductSettings.s_DeNovoDongleSettings.Release6Beacon = false;

            ProductSettings.s_DeNovoDongleSettings.AverageFixTool = true;
            
            ProductSettings.s_DeNovoDongleSettings.RoboticsPack = false; // Mini-ESH and Mini-NSH Support
            
            ProductSettings.s_DeNovoDongleSettings.ExtendedRangePack = false;
 
            ProductSettings.s_DeNovoDongleSettings.CIS = false;

        }
    }
}
