/*
 * Wraps a single business entity as a service response.
 */
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Service
{
    public class AnonymousCustomerResponse
    {
        public BusinessEntity BusinessEntity { get; set; }
    }
}
