// Stand-in for the analytics service: each event is printed as one [analytics] line with its parameters in order.
using System;
using System.Globalization;
using System.Text;

namespace Core.Analytics
{
    public static class Dispatcher
    {
        public class Param
        {
            public readonly string name;
            public readonly object value;

            public Param(string name, object value)
            {
                this.name = name;
                this.value = value;
            }
        }

        public static void SendEvent(string eventName)
        {
            SendEvent(eventName, new Param[0]);
        }

        public static void SendEvent(string eventName, string paramName, object value)
        {
            SendEvent(eventName, new Param(paramName, value));
        }

        public static void SendEvent(string eventName, params Param[] parameters)
        {
            StringBuilder line = new StringBuilder("[analytics] ").Append(eventName);
            foreach (Param param in parameters)
            {
                line.Append(' ').Append(param.name).Append('=').Append(Convert.ToString(param.value, CultureInfo.InvariantCulture));
            }
            Console.WriteLine(line.ToString());
        }
    }
}
