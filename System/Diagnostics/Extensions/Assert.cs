namespace System.Diagnostics.Extensions
{
    /// <summary>
    /// Argument checks shared by the ribbon and idle helpers.
    /// </summary>
    public static class Assert
    {
        /// <summary>
        /// Throws ArgumentNullException naming the argument when the value is null.
        /// </summary>
        public static void IsNotNull(object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }
    }
}
