/// <summary>
/// Empty class whose only member is a public parameterless constructor.
/// </summary>
internal sealed class AppInitializer
{
   public AppInitializer()
   {
   }
}
