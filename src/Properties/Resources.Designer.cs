namespace Gosbust.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Gosbust.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string FIBONACCI
        {
            get
            {
                return ResourceManager.GetString("FIBONACCI", resourceCulture);
            }
        }

        internal static string FIZZBUZZ
        {
            get
            {
                return ResourceManager.GetString("FIZZBUZZ", resourceCulture);
            }
        }

        internal static string GUESS
        {
            get
            {
                return ResourceManager.GetString("GUESS", resourceCulture);
            }
        }

        internal static string PRIMES
        {
            get
            {
                return ResourceManager.GetString("PRIMES", resourceCulture);
            }
        }
    }
}
