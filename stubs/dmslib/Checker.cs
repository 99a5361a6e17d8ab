/*
 * Stand-in for dmslib's licence check, which can't be had: it always refuses, so the program runs in
 * demo mode. It reads no key and has no way to pass.
 */
using System;

namespace dmslib
{
    public static class Checker
    {
        public class Statuses
        {
            public bool valid;
            public bool warning1;
            public bool warning2;
            public DateTime expDate;
        }

        [Flags]
        public enum Options
        {
            checkExpDateInLic = 1,
            checkExpDateFromDC = 2,
            warning = 4
        }

        public static bool Access(MainData mainData, string licFilepath, Options options, out Statuses statuses)
        {
            statuses = new Statuses();
            return false;
        }
    }
}
