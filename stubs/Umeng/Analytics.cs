// Stand-in for the Umeng analytics SDK: nothing is sent; each call prints what it was given.
using System;

namespace Umeng
{
    public static class Analytics
    {
        public static void PageEnd(string pageName)
        {
            Console.WriteLine("analytics: page end " + pageName);
        }

        public static void Event(string eventId, string label)
        {
            Console.WriteLine("analytics: event " + eventId + " " + label.Replace("\r\n", " "));
        }
    }
}
