/*
 * Shared string and integer settings, kept as static fields that any code can reassign.
 */
using PELVARO.DataAccess;

namespace PELVARO.GSInfoList
{
    class Common
    {
        public static string T_PROPERTY = "gs_property";
        public static string INNER_PREFIX = "ZMFZY";
        /// <summary>
        /// This and COUNTER write out the INNER_PREFIX text literally, so changing INNER_PREFIX
        /// leaves them unchanged.
        /// </summary>
        public static string PER_KEY="ZMFZYKEY";
        public static string COUNTER = "ZMFZYCOUNTER";
        public static int BUFFERSIZE = 400;
        public static int MIDDLEVALUE = 100;
    }
}
