// The start: a console program that stands in for the phone and runs the real App (see Phone.cs).
using System;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            Console.Write(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null)
                Console.Write(phone.Input(line.Trim()));
        }
    }
}
