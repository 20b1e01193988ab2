/*
 * Pairs a module's name with its identifier; both stay writable.
 */
namespace ZALNERO.Atlas.GDT.Logic
{
    public class GdtModule
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public GdtModule(string name, string id)
        {
            Name = name;
            Id = id;
        }
    }
}
