/*
 * Checks the filters that pick spares, services, consumables, labours, and services with labours.
 * Every flag combination in Flags is built as a Product and as a ServiceItem, and each filter runs
 * through both its List and its IEnumerable overload. The expected names follow Flags order, so
 * the filters must keep input order. A null input must give null, not an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Struct;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    /// <summary>
    /// Each rule is run on products and on job items, through both the List and the IEnumerable
    /// overloads, over one item per combination of the Service, Labour and material flags.
    /// </summary>
    public class ProductHelperTests
    {
        /// <summary>Item names: S = service, L = labour, M = material; "plain" has no flag.</summary>
        private static readonly (string Name, bool Service, bool Labour, bool Material)[] Flags =
        {
            ("plain", false, false, false),
            ("S", true, false, false),
            ("M", false, false, true),
            ("L", false, true, false),
            ("SM", true, false, true),
            ("LM", false, true, true),
            ("SL", true, true, false)
        };

        /// <summary>
        /// Spares keeps only the item with no flag. Services keeps S but drops SM and SL.
        /// Consumables keeps M but drops SM and LM. Labours keeps any item with the labour flag.
        /// ServicesAndLabours keeps S, L and SL but drops the mixes with material.
        /// </summary>
        [Theory]
        [InlineData("Spares", "plain")]
        [InlineData("Services", "S")]
        [InlineData("Consumables", "M")]
        [InlineData("Labours", "L LM SL")]
        [InlineData("ServicesAndLabours", "S L SL")]
        public void RuleSelectsItemsByTheirFlags(string rule, string expectedNames)
        {
            // Product keeps its material flag in IsMaterial and ServiceItem keeps it in Material,
            // so each type is built separately from the same Flags row.
            var products = Flags.Select(f => new Product { Description = f.Name, Service = f.Service, Labour = f.Labour, IsMaterial = f.Material }).ToList();
            var items = Flags.Select(f => new ServiceItem { Description = f.Name, Service = f.Service, Labour = f.Labour, Material = f.Material }).ToList();
            // Assert.Equal compares sequences element by element, so "L LM SL" also requires that
            // order.
            var expected = expectedNames.Split(' ');

            // true picks the List overload and false picks the IEnumerable one.
            Assert.Equal(expected, SelectProducts(rule, products, true).Select(p => p.Description));
            Assert.Equal(expected, SelectProducts(rule, products, false).Select(p => p.Description));
            Assert.Equal(expected, SelectItems(rule, items, true).Select(i => i.Description));
            Assert.Equal(expected, SelectItems(rule, items, false).Select(i => i.Description));
        }

        [Theory]
        [InlineData("Spares")]
        [InlineData("Services")]
        [InlineData("Consumables")]
        [InlineData("Labours")]
        [InlineData("ServicesAndLabours")]
        public void NullInputGivesNull(string rule)
        {
            // null goes through every overload, so a null check missing from any single one would
            // fail here.
            Assert.Null(SelectProducts(rule, null, true));
            Assert.Null(SelectProducts(rule, null, false));
            Assert.Null(SelectItems(rule, null, true));
            Assert.Null(SelectItems(rule, null, false));
        }

        private static IEnumerable<Product> SelectProducts(string rule, List<Product> list, bool asList)
        {
            // Assigning to an IEnumerable variable makes the compiler bind the IEnumerable
            // overload; calling on the List would pick the List overload instead.
            if (!asList)
            {
                IEnumerable<Product> sequence = list;
                // An unknown rule name throws, so a typo in InlineData fails the test instead of
                // passing unnoticed.
                return rule switch
                {
                    "Spares" => sequence.GetSpares(),
                    "Services" => sequence.GetServices(),
                    "Consumables" => sequence.GetConsumables(),
                    "Labours" => sequence.GetLabours(),
                    "ServicesAndLabours" => sequence.GetServicesAndLabours(),
                    _ => throw new ArgumentException(rule)
                };
            }
            return rule switch
            {
                "Spares" => list.GetSpares(),
                "Services" => list.GetServices(),
                "Consumables" => list.GetConsumables(),
                "Labours" => list.GetLabours(),
                "ServicesAndLabours" => list.GetServicesAndLabours(),
                _ => throw new ArgumentException(rule)
            };
        }

        /// <summary>
        /// Same dispatch as SelectProducts, for the ServiceItem overloads.
        /// </summary>
        private static IEnumerable<ServiceItem> SelectItems(string rule, List<ServiceItem> list, bool asList)
        {
            if (!asList)
            {
                IEnumerable<ServiceItem> sequence = list;
                return rule switch
                {
                    "Spares" => sequence.GetSpares(),
                    "Services" => sequence.GetServices(),
                    "Consumables" => sequence.GetConsumables(),
                    "Labours" => sequence.GetLabours(),
                    "ServicesAndLabours" => sequence.GetServicesAndLabours(),
                    _ => throw new ArgumentException(rule)
                };
            }
            return rule switch
            {
                "Spares" => list.GetSpares(),
                "Services" => list.GetServices(),
                "Consumables" => list.GetConsumables(),
                "Labours" => list.GetLabours(),
                "ServicesAndLabours" => list.GetServicesAndLabours(),
                _ => throw new ArgumentException(rule)
            };
        }
    }
}
