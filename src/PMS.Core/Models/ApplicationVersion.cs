/*
 * Immutable major, minor and build triple for the running app, built by ToApplicationVersion from
 * text such as "2.1.30" (Major 2, Minor 1, BuildNr 30).
 */
using System.Diagnostics;

namespace Compass.Pms.Authentication.Models
{
    [DebuggerDisplay("Major = {Major}, Minor = {Minor}, BuildNr = {BuildNr}")]
    public class ApplicationVersion
    {
        public int Major { get; }
        public int Minor { get; }
        public int BuildNr { get; }

        public ApplicationVersion(int major, int minor, int buildNr)
        {
            Major = major;
            Minor = minor;
            BuildNr = buildNr;
        }
    }
}
