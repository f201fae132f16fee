/*
 * Carries the TotalQuery and sVal properties that are passed to stored procedures alongside a
 * model's own parameters.
 */
namespace RenbeNor.ENTITIES
{
    class Common
    {
        public string TotalQuery { get; set; }
        public string sVal { get; set; }
    }
}
