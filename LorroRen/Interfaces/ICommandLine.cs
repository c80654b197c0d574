namespace LorroRen.Interfaces
{
    /// <summary>
    /// The colour string is in "R,G,B" form.
    /// </summary>
    public interface ICommandLine
    {
        /// <summary>
        /// Prompts the User for a color via the Color Dialog and returns the selected color as a string
        /// in the format of R,G,B
        /// </summary>
        /// <param name="existingColor"></param>
        /// <returns></returns>
        string PromptForColorAsString(string existingColor);

        /// <summary>
        /// Sends a command string to the command line for execution.
        /// </summary>
        /// <param name="commandString"></param>
        /// <param name="activate"></param>
        /// <param name="wrapUpInactiveDoc"></param>
        /// <param name="echoCommand"></param>
        void SendStringToExecute(string commandString, bool activate, bool wrapUpInactiveDoc, bool echoCommand);
    }
}
