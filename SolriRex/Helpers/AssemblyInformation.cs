using System;
using System.Reflection;

namespace SolriRex.Helpers
{
    public static class AssemblyInformation
    {
        // private fields
        private static string companyName;
        private static string productVersion;
        private static string copyright;
        private static string productName;

        /// <summary>
        /// AssemblyCompanyAttribute
        /// </summary>
        public static string CompanyName
        {
            get
            {
                // A null field means not yet loaded. A lookup that throws leaves the field null,
                // so the lookup is tried again on the next read.
                if (companyName == null)
                {
                    companyName = typeof(AssemblyInformation).Assembly.GetAttribute<AssemblyCompanyAttribute>().Company;
                }
                return companyName;
            }
        }

        /// <summary>
        /// AssemblyFileVersionAttribute
        /// </summary>
        public static string ProductVersion
        {
            get
            {
                if (productVersion == null)
                {
                    productVersion = typeof(AssemblyInformation).Assembly.GetAttribute<AssemblyFileVersionAttribute>().Version;
                }
                return productVersion;
            }
        }

        /// <summary>
        /// AssemblyCopyrightAttribute
        /// </summary>
        public static string Copyright
        {
            get
            {
                if (copyright == null)
                {
                    copyright = typeof(AssemblyInformation).Assembly.GetAttribute<AssemblyCopyrightAttribute>().Copyright;
                }
                return copyright;
            }
        }

        /// <summary>
        /// AssemblyProduct
        /// </summary>
        public static string ProductName
        {
            get
            {
                if (productName == null)
                {
                    productName = typeof(AssemblyInformation).Assembly.GetAttribute<AssemblyProductAttribute>().Product;
                }
                return productName;
            }
        }



        /// <summary>
        /// Way to get attribute data from the assembly
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="asm"></param>
        /// <returns></returns>
        private static T GetAttribute<T>(this Assembly asm)
        where T : Attribute
        {
            if (asm == null)
            {
                throw new ArgumentNullException(Resources.Default.ErrorNullAssembly);
            }

            object[] attributes = asm.GetCustomAttributes(typeof(T), false);
            // Exactly one match is required. Zero matches (attribute not declared) and more than
            // one both throw; the message is formatted with the count, the attribute type name and
            // the assembly's full name.
            if (attributes.Length != 1)
            {

                throw new ApplicationException(string.Format(Resources.Default.GetAttributeExceptionText,
                                                            attributes.Length,
                                                           typeof(T).Name,
                                                           asm.FullName));
            }

            // The cast cannot fail, because GetCustomAttributes was filtered by typeof(T).
            return (T)attributes[0];


        }
    }
}
