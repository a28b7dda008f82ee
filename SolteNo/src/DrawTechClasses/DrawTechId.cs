using System;
using System.Linq;

namespace SolteNo.SyroDexClasses
{
    public class SyroDexId
    {
        private static readonly Random random = new Random();
        private static readonly object randomLock = new object();

        private string id;

        // ID property to access the generated ID
        public string Id
        {
            get { return id; }
        }

        // Constructor to initialize the ID
        public SyroDexId()
        {
            id = GenerateId();
        }

        public SyroDexId(string existingId)
        {
            // Saved identifiers are kept exactly as given, without any check of prefix or length.
            id = existingId;
        }

        // Method to generate a 12-digit random ID
        private string GenerateId()
        {
            // Random is not thread-safe, so every instance shares one generator under this lock.
            lock (randomLock)
            {
                string digits = new string(Enumerable.Repeat("0123456789", 12)
                    .Select(s => s[random.Next(s.Length)]).ToArray());
                // Always 16 characters, e.g. DTID004913827561; leading zeros survive because the
                // digits are text.
                return ("DTID" + digits);
            }
        }

        // Override ToString to provide a string representation of the object
        public override string ToString()
        {
            return id;
        }
    }
}
