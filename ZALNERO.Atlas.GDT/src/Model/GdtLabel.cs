/*
 * Plain data holder that pairs an application and module with a label and argument string.
 */
using System;

namespace ZALNERO.Atlas.GDT.Model
{
    public class GdtLabel
    {
        public Guid ApplicationGuid { get; set; }
        public Guid ModuleGuid { get; set; }
        public string ModuleName { get; set; }
        public string Label { get; set; }
        public string Argument { get; set; }
    }
}
