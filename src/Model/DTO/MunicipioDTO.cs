namespace SolraRix.Model.DTO
{
    public class MunicipioDTO:LocalizableDTO
    {
        internal long LegacyMunicipalityKey = 0;

        public MunicipioDTO() : base() { }
    }
}
