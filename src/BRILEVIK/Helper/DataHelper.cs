using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BRILEVIK.Helper
{
    public static class DataHelper
    {
       

        
        static DataHelper()
        {

        }
        #region Private Member
        private static void timerBlink_Tick(object sender, EventArgs e)
        {
        }
        #endregion

        #region Public Member

        //To check the value in datatable row is NULL or not, Return DBNull if YES else return the String object

        public static object DBNullValueorStringIfNotNull(object value)
        {
            // Maps a C# null to DBNull.Value so it can be stored as a database null. Any other
            // value passes through unchanged.
            return value == null ? DBNull.Value : value;
        }

        //Used to check numeric value and return 0 if value is null or empty
        public static object IsNumericNullOrEmpty(object value)
        {
            // A DBNull value becomes the string "0", not the number 0, so callers must convert the
            // result.
            return value == DBNull.Value ? "0" : value;
        }

        public static object IsStringNullOrEmpty(object value)
        {
            return value == DBNull.Value ? string.Empty : value;
        }

        public static object IsBooleanNullOrEmpty(object value)
        {
            return value == DBNull.Value ? false : value;
        }

        //To verify the dataTable is empty or not
        // if data table contain records return true else return false
        public static bool IsDatatableContainRecords(DataTable dt)
        {

            // A null table is treated the same as a table with no rows.
            if (dt != null && dt.Rows.Count > 0)
                return true;

            return false;
        }

        public static bool matchExactString(String value1, String value2)
        {
            // True only when both strings are equal, character for character.
            if (string.Equals(value1, value2))
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
