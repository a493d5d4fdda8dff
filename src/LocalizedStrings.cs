using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
internal sealed class LocalizedStrings
{
   private static ResourceManager ResMgr;

   private static CultureInfo _resourceCulture;

   internal static ResourceManager GetResourceManager()
   {
      if (object.ReferenceEquals(LocalizedStrings.ResMgr, null))
      {
         LocalizedStrings.ResMgr = new ResourceManager("ElriTo.Resources.Localize", typeof(LocalizedStrings).Assembly);
      }
      return LocalizedStrings.ResMgr;
   }

   internal static CultureInfo GetCulture()
   {
      return LocalizedStrings._resourceCulture;
   }

   internal static void SetCulture(CultureInfo value)
   {
      LocalizedStrings._resourceCulture = value;
   }

   internal LocalizedStrings()
   {
   }
}
