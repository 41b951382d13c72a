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
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Application Version string cannot be null!");
            }

            string[] temp = value?.Split('.');

            if (temp == null || temp.Length != 3)
            {
                throw new ArgumentException("Application Version string '" + value + "' is not valid.");
            }

            int[] number = new int[3];
            int counter = 0;

            foreach (var item in temp)
            {
                int temp2;
                if (!int.TryParse(item, out temp2))
                {
                    throw new ArgumentException("Application Version string is not valid. '" + item + "' is not a valid number.");
                }

                number[counter] = temp2;
                counter++;
            }

            ApplicationVersion version = new ApplicationVersion(number[0], number[1], number[2]);
            return version;
        }
    }
}
