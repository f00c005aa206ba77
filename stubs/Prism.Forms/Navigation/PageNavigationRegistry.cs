// Stand-in for Prism.Forms' page registry: the names that navigation addresses use for pages.
using System;
using System.Collections.Generic;

namespace Prism.Navigation
{
    /// <summary>Navigation name → page type, as registered by <c>RegisterForNavigation</c>.</summary>
    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> pageTypes = new Dictionary<string, Type>();

        public static void Register(string name, Type pageType)
        {
            lock (pageTypes)
            {
                pageTypes[name] = pageType;
            }
        }

        /// <returns>The registered page type, or null.</returns>
        public static Type GetPageType(string name)
        {
            lock (pageTypes)
            {
                return pageTypes.TryGetValue(name, out var pageType) ? pageType : null;
            }
        }

        /// <returns>The navigation name the page type is registered under (its class name when it is not registered).</returns>
        public static string GetPageName(Type pageType)
        {
            lock (pageTypes)
            {
                foreach (var entry in pageTypes)
                {
                    if (entry.Value == pageType)
                    {
                        return entry.Key;
                    }
                }
            }
            return pageType.Name;
        }

        /// <summary>Forgets every registration (a new application starts from none).</summary>
        public static void Reset()
        {
            lock (pageTypes)
            {
                pageTypes.Clear();
            }
        }
    }
}
