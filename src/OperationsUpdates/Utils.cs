namespace OperationsUpdates
{
    /// <summary>
    /// Names this module uses when it talks to the shell and to other modules.
    /// </summary>
    public static class Utils
    {
        public const string MODULE_NAME = "OperationsUpdates";

        // Module id of the program updates page.
        public const string MID_ProgramUpdates = "idProgramUpdates";

        // Module message: {0} the calling page, {1} the target module, {2} the method to run there.
        public const string MOD_COMM_XML = @"<module name=""{0}"" ID=""1""><call caller=""{0}"" module=""{1}"" run_in_background=""0"" method=""{2}"" broadcast=""0""></call></module>";
    }
}
