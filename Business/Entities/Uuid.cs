using System.Text;

namespace Business.Entities
{
    /// <summary>
    /// Object to generate a uuid
    /// </summary>
    public class Uuid
    {
        /// <summary>
        /// Number of groups in the Uuid ID
        /// </summary>
        private const int UuidLength = 8;

        /// <summary>
        /// One generator for every call, so UUIDs made close together still differ. Random is not
        /// thread-safe, so it is used under its own lock.
        /// </summary>
        private static readonly System.Random rand = new System.Random();

        /// <summary>
        /// Generate a short Uuid made of UuidLength groups of four hex digits separated by "-"
        /// </summary>
        /// <returns></returns>
        public static string GenerateUuid()
        {
            // Eight groups of four hex digits joined by "-" make 39 characters.
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < UuidLength; i++)
            {
                //generate a random unsigned short and format it as string
                ushort number;
                lock (rand)
                {
                    number = (ushort)rand.Next(0xFFFF);
                }
                builder.Append(number.ToString("x4"));

                //adding "-" between groups
                if (i != UuidLength - 1)
                {
                    builder.Append("-");
                }
            }
            return builder.ToString();
        }
    }
    
}
