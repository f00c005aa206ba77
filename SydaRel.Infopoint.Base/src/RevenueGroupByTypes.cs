/*
 * Levels by which revenue can be grouped: product, category or department.
 */
namespace SydaRel.Infopoint.Base
{
    public enum RevenueGroupByTypes
    {
        Product,
        Category,
        Department
    }
}
