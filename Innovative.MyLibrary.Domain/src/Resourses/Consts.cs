using System.Collections.Generic;
using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Resourses
{
    /// <summary>
    /// Fixed names and values the app shares with the web API and between its screens.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Keyword search filters for a Sierra library whose server lists no material types.
        /// </summary>
        public static List<MaterialTypeMapApiModel> DefaultMaterialsSierra => new List<MaterialTypeMapApiModel>
        {
            Material("Book", "Book", "a"),
            Material("Book", "Large Print", "q"),
            Material("Audio", "CD Audio", "j"),
            Material("eBook", "eBook", "v"),
            Material("Audio", "eAudio", "u")
        };

        /// <summary>
        /// Keyword search filters for a Polaris library whose server lists no material types.
        /// </summary>
        public static List<MaterialTypeMapApiModel> DefaultMaterialsPolaris => new List<MaterialTypeMapApiModel>
        {
            Material("Book", "Book", "bks"),
            Material("Book", "Large Print", "lpt"),
            Material("Audio", "CD Audio", "mcd"),
            Material("eBook", "eBook", "ebk"),
            Material("Audio", "eAudio", "aeb"),
            Material("Video", "DVD", "dvd")
        };

        private static MaterialTypeMapApiModel Material(string category, string name, string code)
        {
            return new MaterialTypeMapApiModel { MaterialTypeCategory = category, SecondaryMaterialTypeCategory = name, Code = code };
        }

        /// <summary>
        /// Names of the values screens pass to each other.
        /// </summary>
        public static class Strings
        {
            public const string IsGoToDashboardKey = "IsGoToDashboard";
            public const string TurnOffNavButton = "TurnOffNavButton";
        }

        /// <summary>
        /// Licence keys of outside components. The barcode scanner's key is not part of this
        /// repository, so it is empty and the scanner's licence check refuses it.
        /// </summary>
        public static class Keys
        {
            public const string Manatee = "";
        }

        /// <summary>
        /// Hold status codes of the web API: "0" waiting, "t" in transit, "b", "i" and "j" on the
        /// shelf for the patron.
        /// </summary>
        public static class HoldStatus
        {
            private static readonly string[] ReadyCodes = { "b", "i", "j" };

            public static bool ReadyForPickup(string code)
            {
                return System.Array.IndexOf(ReadyCodes, code) >= 0;
            }
        }

        /// <summary>
        /// Names of the library features the web API lists.
        /// </summary>
        public static class Features
        {
            public const string KeywordSearch = "KeywordSearch";
        }
    }
}
