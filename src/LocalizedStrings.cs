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
      bool flag = object.ReferenceEquals(LocalizedStrings.ResMgr, null);
      bool flag2 = flag;
      if (flag2)
      {
         System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("ElriTo.Resources.Localize", typeof(LocalizedStrings).Assembly);
         LocalizedStrings.ResMgr = resourceManager;
      }
      ResourceManager resMgr = LocalizedStrings.ResMgr;
      return resMgr;
   }

   internal static CultureInfo GetCulture()
   {
      CultureInfo resourceCulture = LocalizedStrings._resourceCulture;
      return resourceCulture;
   }

   internal static void SetCulture(CultureInfo value)
   {
      LocalizedStrings._resourceCulture = value;
   }

   internal LocalizedStrings()
   {
   }
}
