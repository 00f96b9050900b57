using System;
using System.Collections;

namespace MyAppData
{
    public class MyConstants
    {
        // The application's code name, sent to the server as AppCode; Program sets it.
        public static string m_strAppCodeName = "";

        // The licence database is the hosted one: every call goes to the web server.
        public static bool m_bServerDB = true;

        // The database's zero date; Util1.ConvertToDateTime gives it back on failure.
        public static DateTime m_dtMinDate = new DateTime(1899, 12, 30);
    }

    public class MyConstants_SK
    {
        // The database password, coded with CodeType.Type1; the callers decode it before use.
        public static string m_strDbPassword_SK = "";
    }

    public class AppData_SK
    {
        // The open ActiveUsers windows, one per serial number.
        public static ArrayList m_arrActiveUsersDlgs = new ArrayList();
    }
}
