using Compass.Pms.Authentication.Models;
using System;

namespace Compass.Pms.Authentication.Helpers
{
    public static class PmsExtensionMethods
    {
        /// <summary>
        /// Converts the string value in format "x.y.zzz" to ApplicationVersion object
        /// </summary>
        /// <param name="value">String value to convert to application version. Format: "x.y.zzzz"</param>
        /// <returns>Returns the converted application version or throws an exception if the 
        /// method was unable to convert the given string to the correct application version format.</returns>
        public static ApplicationVersion ToApplicationVersion(this string value)
        {
            // Blank strings are rejected with the same message as null.
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Application Version string cannot be null!");
            }

            string[] parts = value.Split('.');

            if (parts.Length != 3)
            {
                throw new ArgumentException("Application Version string '" + value + "' is not valid.");
            }

            int[] number = new int[3];
            int counter = 0;

            foreach (var item in parts)
            {
                int parsed;
                // Surrounding spaces and a sign are accepted, so "1.-2.3" passes. Parts above
                // int.MaxValue fail.
                if (!int.TryParse(item, out parsed))
                {
                    throw new ArgumentException("Application Version string is not valid. '" + item + "' is not a valid number.");
                }

                number[counter] = parsed;
                counter++;
            }

            return new ApplicationVersion(number[0], number[1], number[2]);
        }
    }
}
