namespace SolraRix.Model.DTO
{
    public class LocalidadDTO:LocalizableDTO
    {
        internal long LegacyLocalityKey = 0;
        public LocalidadDTO() : base() { }
    }


}
