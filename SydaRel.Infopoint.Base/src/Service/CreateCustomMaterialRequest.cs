/*
 * Describes a material to create for a business: two kind flags, a file name, a display name and a
 * decimal price that defaults to 0.
 */
#region"USING DIRECTIVES".

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CreateCustomMaterialRequest
    {
        public string BusinessId { get; set; }
        public bool IsMaterial { get; set; }

        public bool IsCustomMaterial { get; set; }

        public string FileName { get; set; }

        public string Name { get; set; }

        public decimal Price { get; set; }
    }
}
