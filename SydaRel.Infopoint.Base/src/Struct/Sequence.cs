/*
 * Pairs an id and a user id with a 64-bit counter value.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    public class Sequence
    {
        public Sequence()
        {
        }

        public string Id { get; set; }

        public string UserId { get; set; }

        public long Value { get; set; }
    }
}
