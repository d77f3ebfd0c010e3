/*
 * Holds one lazily created instance of a class with no other members; the private constructor
 * leaves the Instance getter as the only way to get an object of this type.
 */
using Microsoft.SharePoint;
using System.Web;
using DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart.Wrappers;

namespace DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart
{
    public class EnhancedContentQueryWebPartFunctions
    {
        private EnhancedContentQueryWebPartFunctions()
        {
        }
        private static EnhancedContentQueryWebPartFunctions _Instance = null;
        public static EnhancedContentQueryWebPartFunctions Instance
        {
            get
            {
                // The first read creates the object and stores it in _Instance, and every later
                // read returns that same object.
                if (_Instance == null)
                {
                    _Instance = new EnhancedContentQueryWebPartFunctions();
                }
                return _Instance;
            }
        }
    }
}
