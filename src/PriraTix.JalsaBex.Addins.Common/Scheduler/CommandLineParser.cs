using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Models.Schedule;
using CommandLine;

namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    /// <summary>
    /// Reads scheduler options from the process arguments, trying the legacy "/btps-" format first
    /// and the CommandLine library format second.
    /// </summary>
    public class CommandLineParser
    {
        /// <summary>
        /// Built from Environment.GetCommandLineArgs(); with the constructor private and only this
        /// instance created, building always uses the new format.
        /// </summary>
        public static CommandLineParser Default { get; } = new CommandLineParser(System.Environment.GetCommandLineArgs());

        private readonly string[] commandLineArgs;

        readonly bool useNewArgumentsFormat;
        bool areOptionsParsed;
        CommonCommandLineOptions parsedOptions;

        private CommandLineParser(string[] commandLineArgs, bool useNewArgumentsFormat = true)
        {
            this.commandLineArgs = commandLineArgs;
            this.useNewArgumentsFormat = useNewArgumentsFormat;
        }

        public string BuildCommandLineArguments(SchedulerCommandLineOptions options)
        {
            if (useNewArgumentsFormat)
            {
                // This will build the arguments in the format `/PropertyName=Value`
                // which is parsed by the new version of the CommandLine parser
                return CommandLine.Parser.Default.FormatCommandLine(options,
                    conf =>
                    {
                        // Format arguments as "/Prop=Value" istead of the default "/Prop Value"
                        conf.UseEqualToken = true;
                    });
            }
            else
            {
                // This will build the arguments in the format `/btps-propertyname-Value`
                // which is parsed by the older version of the CommandLine parser
                return LegacyCommandLineParser.Default.BuildCommandLineArguments(options);
            }
        }

        public string BuildCommandLineArguments(CommonCommandLineOptions options)
        {
            if (useNewArgumentsFormat)
            {
                // This will build the arguments in the format `/PropertyName=Value`
                // which is parsed by the new version of the CommandLine parser
                return CommandLine.Parser.Default.FormatCommandLine(options,
                    conf =>
                    {
                        // Format arguments as "/Prop=Value" istead of the default "/Prop Value"
                        conf.UseEqualToken = true;
                    });
            }
            else
            {
                // This will build the arguments in the format `/btps-propertyname-Value`
                // which is parsed by the older version of the CommandLine parser
                return LegacyCommandLineParser.Default.BuildCommandLineArguments(options);
            }
        }

        public SchedulerCommandLineOptions ParseSchedulerOptions()
        {
            SchedulerCommandLineOptions parsedArgs = LegacyCommandLineParser.Default.ParseOptions();
            var parsingErrors = new List<Error>();

            // The library parser runs only when no legacy job id was found.
            if (parsedArgs == null)
            {
                CreateParser().ParseArguments<SchedulerCommandLineOptions>(commandLineArgs)
                    .WithParsed(options => parsedArgs = options)
                    .WithNotParsed(errors => parsingErrors = errors.ToList());
            }

            // Unlike ParseCommonOptions, a failed parse throws here instead of returning null.
            if (parsingErrors.Count > 0)
            {
                throw new CommandLineParsingException("Command line could not be parsed : " + string.Join(" \n ", parsingErrors));
            }

            return parsedArgs;
        }

        public CommonCommandLineOptions ParseCommonOptions()
        {
            // The result is cached after the first call, null included, so later calls never read
            // the arguments again.
            if (areOptionsParsed)
            {
                return parsedOptions;
            }

            // A legacy result is assignable here because SchedulerCommandLineOptions is a
            // CommonCommandLineOptions.
            parsedOptions = LegacyCommandLineParser.Default.ParseOptions();

            if (parsedOptions == null)
            {
                // Parse errors are not collected; a failed parse leaves parsedOptions null, which
                // ExecutePublishJob treats as missing options.
                CreateParser().ParseArguments<CommonCommandLineOptions>(commandLineArgs)
                    .WithParsed(options => parsedOptions = options);
            }

            areOptionsParsed = true;
            return parsedOptions;
        }

        static CommandLine.Parser CreateParser()
        {
            // Arguments not declared on the options class are skipped instead of failing the
            // parse.
            return new CommandLine.Parser(conf => conf.IgnoreUnknownArguments = true);
        }
    }
}
