/*
 * Extension methods that pick subsets of Product or ServiceItem lists by their Service, Labour and
 * material flags. Each public Get method passes fixed flag values to a private GetResult, which
 * returns a lazy Where query. The IEnumerable overloads first copy the input with ToList. The List
 * overloads query the list directly, so later changes to that list show in the result. Every
 * method returns null for null input rather than an empty sequence, and GetServicesAndLabours
 * builds its own filter.
 */
using SydaRel.Infopoint.Base.Struct;
using System.Collections.Generic;
using System.Linq;

namespace SydaRel.Infopoint.Base.Core
{
    public static class ProductHelper
    {
        /// <summary>
        /// Spares are items with Service, Labour and IsMaterial all false.
        /// </summary>
        public static IEnumerable<Product> GetSpares(this List<Product> items)
        {
            return GetResult(items, false, false, false);
        }

        /// <summary>
        /// ToList takes a snapshot, so the returned query ignores later changes to the source
        /// sequence.
        /// </summary>
        public static IEnumerable<Product> GetSpares(this IEnumerable<Product> items)
        {
            if (items == null)
            {
                return null;
            }
            return items.ToList().GetResult(false, false, false);
        }        

        /// <summary>
        /// Services must also be non-labour and non-material; a service item marked as material is
        /// not returned.
        /// </summary>
        public static IEnumerable<Product> GetServices(this List<Product> items)
        {
            return GetResult(items, true, false, false);
        }

        public static IEnumerable<Product> GetServices(this IEnumerable<Product> items)
        {
            if (items == null)
            {
                return null;
            }
            return items.ToList().GetResult(true, false, false);
        }

        /// <summary>
        /// Consumables are non-service, non-labour items whose IsMaterial is true.
        /// </summary>
        public static IEnumerable<Product> GetConsumables(this List<Product> items)
        {
            return GetResult(items, false, true, false);
        }

        public static IEnumerable<Product> GetConsumables(this IEnumerable<Product> items)
        {
            if (items == null)
            {
                return null;
            }
            return items.ToList().GetResult(false, true, false);
        }

        /// <summary>
        /// Returns every item with Labour set, whatever its Service or IsMaterial flags.
        /// </summary>
        public static IEnumerable<Product> GetLabours(this List<Product> items)
        {
            return GetResult(items, false, false, true);
        }

        public static IEnumerable<Product> GetLabours(this IEnumerable<Product> items)
        {
            if (items == null)
            {
                return null;
            }
            return items.ToList().GetResult(false, false, true);
        }

        /// <summary>
        /// Same spare rule as for Product, but it reads ServiceItem.Material instead of IsMaterial.
        /// </summary>
        public static IEnumerable<ServiceItem> GetSpares(this List<ServiceItem> items)
        {            
            return GetResult(items, false, false, false);
        }

        public static IEnumerable<ServiceItem> GetSpares(this IEnumerable<ServiceItem> items)
        {
            if (items == null)
            {
                return null;
            }
            return items.ToList().GetResult(false, false, false);
        }

        public static IEnumerable<ServiceItem> GetServices(this List<ServiceItem> items)
        {
            return GetResult(items, true, false, false);
        }

        public static IEnumerable<ServiceItem> GetServices(this IEnumerable<ServiceItem> items)
        {
            if (items == null)
            {
                return null;
            }
            return items.ToList().GetResult(true, false, false);
        }

        public static IEnumerable<ServiceItem> GetConsumables(this List<ServiceItem> items)
        {
            return GetResult(items, false, true, false);
        }

        public static IEnumerable<ServiceItem> GetConsumables(this IEnumerable<ServiceItem> items)
        {
            if (items == null)
            {
                return null;
            }
            return items.ToList().GetResult(false, true, false);
        }

        public static IEnumerable<ServiceItem> GetLabours(this List<ServiceItem> items)
        {
            return GetResult(items, false, false, true);
        }

        public static IEnumerable<ServiceItem> GetLabours(this IEnumerable<ServiceItem> items)
        {
            if (items == null)
            {
                return null;
            }
            return items.ToList().GetResult(false, false, true);
        }

        /// <summary>
        /// Unlike GetServices, this keeps an item with both Service and Labour set and drops
        /// material items. Null input yields null through the conditional operator.
        /// </summary>
        public static IEnumerable<Product> GetServicesAndLabours(this List<Product> items)
        {
            return items?.Where(item => (item.Service || item.Labour) && !item.IsMaterial);
        }

        public static IEnumerable<Product> GetServicesAndLabours(this IEnumerable<Product> items)
        {
            return items?.Where(item => (item.Service || item.Labour) && !item.IsMaterial);
        }

        public static IEnumerable<ServiceItem> GetServicesAndLabours(this List<ServiceItem> items)
        {
            return items?.Where(item => (item.Service || item.Labour) && !item.Material);
        }
        
        public static IEnumerable<ServiceItem> GetServicesAndLabours(this IEnumerable<ServiceItem> items)
        {
            return items?.Where(item => (item.Service || item.Labour) && !item.Material);
        }        

        /// <summary>
        /// Shared filter for Product; its flag values come only from the public methods above.
        /// </summary>
        private static IEnumerable<Product> GetResult(this List<Product> listItems, bool service, bool consumable, bool labour)
        {
            if (listItems == null)
            {
                return null;
            }


            // This branch must come first because it ignores Service and IsMaterial for labour
            // items. Example: an item with Labour and Service both true appears in GetLabours but
            // not in GetServices.
            if (labour)
            {
                return listItems.Where(item => item.Labour);
            }

            // Exact match on all three flags; with labour false, this also keeps every labour item
            // out of spares, services and consumables.
            return listItems.Where(item => item.Service == service && item.Labour == labour && item.IsMaterial == consumable);
        }

        

        /// <summary>
        /// Mirror of the Product version, reading ServiceItem.Material.
        /// </summary>
        private static IEnumerable<ServiceItem> GetResult(this List<ServiceItem> listItems, bool service, bool consumable, bool labour)
        {
            if (listItems == null)
            {
                return null;
            }

            if (labour)
            {
                return listItems.Where(item => item.Labour);
            }

            return listItems.Where(item => item.Service == service && item.Labour == labour && item.Material == consumable);
        }        
       
    }
}
