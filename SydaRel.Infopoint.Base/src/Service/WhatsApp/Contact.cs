/*
 * Declares Contact and Template as classes without members.
 */
namespace SydaRel.Infopoint.Base.Service.WhatsApp
{
    public class Contact
    {
    }

    public class Template
    {
    }
}
