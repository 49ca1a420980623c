// Stand-in for the commercial skin library Sunisoft.IrisSkin, which no registry serves.
// It holds the settings that the form's designer gives it and skins nothing.
using System;
using System.ComponentModel;

namespace Sunisoft.IrisSkin
{
    public class SkinEngine : Component
    {
        public SkinEngine(Component owner)
        {
        }

        public String SerialNumber { get; set; }

        public Boolean SkinDialogs { get; set; }

        public String SkinFile { get; set; }
    }
}
