using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Ixmebex
{
    /// <summary>
    /// Parses launch options once, in the constructor, and publishes the product choice to
    /// ProductSettings.ApplicationStartupType as a side effect.
    /// </summary>
    public class CmdLineParser
    {
        //Constructor
        public CmdLineParser()
        {
            ParsedOK = false;

            ApplicationStartupType = ApplicationTypeUnknown;
            ForceNewJob = false;
            DontUseClickThroughMenus = false;
            NoUI = false;

            //Process Environment Command Line Arguments
            List<String> commandLineArgs = new List<string>(Environment.GetCommandLineArgs());
            // GetCommandLineArgs puts the executable path first, so it is dropped to leave only
            // the options.
            commandLineArgs.RemoveAt(0); //First item is our application     
            EnvironmentCommandLineArgs = commandLineArgs.ToArray();

            EnvironmentCommandLine = String.Empty;
   
            foreach (String t in EnvironmentCommandLineArgs)
            {
                // Each argument gets a trailing space, so two args "a" and "b" give "a b " with
                // the space left on the end.
                EnvironmentCommandLine += (t + " ");
            }

            //Process Debug Command Line Arguments
            try
            {
                String currentApplicationFileName = AppDomain.CurrentDomain.FriendlyName;

                //If we're a hosted build (running inside VC) we have the opportunity to look for a file containg extra command line
                //arguments (As you can't use the Project ProductSettings to provide VC with comand line arguments)
                bool weAreAHostedDebuggingApplication = currentApplicationFileName.EndsWith("vshost.exe");

                // Outside a host whose name ends in "vshost.exe" the debug args keep their empty
                // default, so the environment args are used.
                if (weAreAHostedDebuggingApplication)
                {
                    //Look on the root directory for the a file containg comand lines 
                    String debugCommandLineArgsFile = "C:\\AllDeNovoProcessesCmdLine.txt";

                    DebugCommandLineArgs = GetDebugCommandLineArgsFromFile(debugCommandLineArgsFile);

                    DebugCommandLine = String.Empty;

                    foreach (String t in DebugCommandLineArgs)
                    {
                        DebugCommandLine += (t + " ");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here is only traced and parsing carries on with the environment
                // arguments.
                Trace.WriteLine("CmdLineParser Constructor Error obtaining Debug command line arguments\r\n" + ex.ToString());
            }

            //Now choose which lines to parse - Debug overides Environemt (NB to stop us ship troublesome
            //command lines)
            if (DebugCommandLineArgs != null && (DebugCommandLineArgs.Length > 0))
            {
                // A non-empty options file replaces the real command line entirely; the two
                // sources are never merged.
                ParserCommandLineArgs = DebugCommandLineArgs;
                ParserCommandLine = DebugCommandLine;
            }
            else
            {
                ParserCommandLineArgs = EnvironmentCommandLineArgs;
                ParserCommandLine = EnvironmentCommandLine;               
            }
            Console.WriteLine("Command Line Args Used:\n" + ParserCommandLine);

            //And parse
            Parse();

            //Process the app type tokens - so we can simply test the enums with an else statement
            ApplicationStartupType = ApplicationStartupType.Trim();
            // Contains, not equality, so any value holding "Marksman" picks Marksman, and Marksman
            // is tested before Ranger2.
            if (ApplicationStartupType.Contains(ApplicationTypeMarksman))
            {
                ProductSettings.ApplicationStartupType = Security.eDeNovoProductType.Marksman;
            }
            else if (ApplicationStartupType.Contains(ApplicationTypeRanger2))
            {
                ProductSettings.ApplicationStartupType = Security.eDeNovoProductType.Ranger2;
            }
            else
            {
                // Unknown, empty or unmatched values all end as Invalid.
                ProductSettings.ApplicationStartupType = Security.eDeNovoProductType.Invalid;
            }     
        }


        //Command Line Argumrnt Tokens
        //---------------------------------------------------------------------

        public const String ApplicationTypeMarksman = "Marksman";
        public const String ApplicationTypeRanger2 = "Ranger2";
        public const String ApplicationTypeUnknown = "Unknown";

        /// <summary>
        /// The constructor sets this to "Unknown" before parsing, so it stays "Unknown" when no
        /// appType option is given.
        /// </summary>
        public String ApplicationStartupType = String.Empty;

        //If true force a new job - i.e. ignore 'LastJobStatus.xml'
        public bool ForceNewJob = false;

        //Some machines click throughmenus far too easily for general purporse use
        //so provide a way of turning them off
        public bool DontUseClickThroughMenus = false;

        //For use in testing etc, don't start up user interface
        public bool NoUI;
        //---------------------------------------------------------------------

        //After Parsing is completed
        public bool ParsedOK = false;

        //Get the help string based on all the tokens
        //change this code to add new id=tokens 
        public String GetHelpString()
        {                                
            string applicationName = System.IO.Path.GetFileNameWithoutExtension(Assembly.GetCallingAssembly().Location);

            // Only appType is listed, even though the parser also accepts forceNewJob,
            // dontUseClickThroughMenus and noUI.
            return (String.Format(
                "{0}  [/appType:<applicationName>\n",
                applicationName
                ));
        }

        //As above - but this is a debugging thing to show what is currently in the all the tokens!
        public String FormatAllArgsAsCmdLine()
        {
            return (String.Format(
                "/appType:{0} /forceNewJob:{1} /dontUseClickThroughMenus:{2}",
                ApplicationStartupType,
                ForceNewJob, DontUseClickThroughMenus
            ));
        }

        //The command line sent in the the Environment
        public String[] EnvironmentCommandLineArgs = new String[0];
        public String EnvironmentCommandLine = String.Empty;

        //A file based string as an alternative for debugging - Note the VS .Net 2005 ... .NET 3.5 Debugging
        //for comand line settings is broken so we use a file and an alternative to /appType:Bollard etc/
        public String[] DebugCommandLineArgs = new String[0];
        public String DebugCommandLine = String.Empty;

        //Which of the above command line structures do we use - Debug is allowed to over-currtent
        //to overcome flaws in the Ide for debugging produxt settings
        public String[] ParserCommandLineArgs = new String[0];
        public String ParserCommandLine = String.Empty;

        //Main parser routine 
        private void Parse()
        {
            //Go through all the tokens and pull out keys and values to be parsed for values
            foreach (String t in ParserCommandLineArgs)
            {
                // Chomp rewrites its argument through ref, so it works on a copy and leaves the
                // loop variable untouched.
                String tokenValue = t; //Copy to be chopped

                //Identify the key text - this is the context for the value! And proceed accordingly 
                //(Leave tokenValue truncated but primed with the value associated with the key)
                String tokenKey = Chomp(ref tokenValue);

                // Key matching ignores case, so "/APPTYPE:Ranger2" also sets the product.
                if (tokenKey.Equals("appType", StringComparison.CurrentCultureIgnoreCase))
                {
                    String appType = Chomp(ref tokenValue);
                    ApplicationStartupType = appType;
                }
                else if (tokenKey.Equals("forceNewJob", StringComparison.CurrentCultureIgnoreCase))
                {
                    String forceNewJob = Chomp(ref tokenValue);
                    bool forceNewJobAsBool = false;

                    // A value that does not parse as true or false leaves the flag at its earlier
                    // value rather than resetting it.
                    if (Boolean.TryParse(forceNewJob, out forceNewJobAsBool))
                    {
                        ForceNewJob = forceNewJobAsBool;
                    }
                }
                else if (tokenKey.Equals("dontUseClickThroughMenus", StringComparison.CurrentCultureIgnoreCase))
                {
                    String dontUseClickThroughMenus = Chomp(ref tokenValue);
                    bool dontUseClickThroughMenusAsBool = false;

                    if (Boolean.TryParse(dontUseClickThroughMenus, out dontUseClickThroughMenusAsBool))
                    {
                        DontUseClickThroughMenus = dontUseClickThroughMenusAsBool;
                    }
                }
                else if (tokenKey.Equals("noUI", StringComparison.CurrentCultureIgnoreCase))
                {
                    // noUI needs no value: the key alone turns it on, and nothing on the command
                    // line can turn it off again.
                    NoUI = true;
                }
            }
            // Set after every pass whatever the tokens held, since unknown keys are skipped
            // without error.
            ParsedOK = true;
        }

        /// <summary>
        /// Chomp individual commands off an input string
        /// </summary>
        /// <param name="input">input string</param>
        /// <returns>token</returns>
        private String Chomp(ref String input)
        {
            // For "/appType:Ranger2" the first call returns "appType" and leaves "Ranger2", and
            // the second returns "Ranger2" and leaves "".
            String output = "";

            char[] c = { ',', '.', ';', ':', '/' };

            // Any of these five characters splits, so a value with a dot is cut short: "v1.2"
            // gives "v1".
            String[] s = input.Split(c, 2, StringSplitOptions.RemoveEmptyEntries);

            // With a limit of 2, the second element keeps the whole rest of the string, separators
            // included.
            if (s.Length == 2)
            {
                input = s[1];
            }
            else
            {
                // Empty or all-separator input returns "" and leaves nothing, so later calls keep
                // returning "".
                input = "";
            }

            if (s.Length >= 1)
            {
                output = s[0];
            }

            return (output);
        }


        private String[] GetDebugCommandLineArgsFromFile(string debugCommandLineArgsFile)
        {
            String[] commandLineArgsFromFile = new String[0];

            try
            {
                //Does the file exist?
                if (System.IO.File.Exists(debugCommandLineArgsFile))
                {
                    // Lines are joined with a space, so an option on each line stays its own word.
                    String lines = String.Empty;

                    FileStream fileStream = null;
                    StreamReader streamReader = null;

                    fileStream = new FileStream(debugCommandLineArgsFile, FileMode.Open, FileAccess.Read, FileShare.Read);

                    if (fileStream != null)
                    {
                        streamReader = new StreamReader(fileStream);
                    }

                    if ((fileStream != null) && (streamReader != null))
                    {
                        String singleLine = null;

                        while ((singleLine = streamReader.ReadLine()) != null)
                        {
                            if (singleLine.Length > 0)
                            {
                                lines += singleLine + " ";
                            }
                        }
                    }

                    if (streamReader != null)
                    {
                        streamReader.Close();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }

                    //And get rid of all the crap and white-space
                    lines = lines.Replace('\r', ' ');
                    lines = lines.Replace('\n', ' ');
                    lines = lines.Replace('\t', ' ');
                    // Longest runs go first; doubles left by a run of more than seven spaces give
                    // empty tokens, which the split drops.
                    lines = lines.Replace("    ", " ");
                    lines = lines.Replace("   ", " ");
                    lines = lines.Replace("  ", " ");
                    lines = lines.Trim();

                    // An empty file gives an empty array, so the caller keeps the real command line.
                    commandLineArgsFromFile = lines.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception )
            {            
            }
            // Any read error is swallowed and returns what was built so far, usually an empty
            // array.
            return commandLineArgsFromFile;
        }
    }
}
