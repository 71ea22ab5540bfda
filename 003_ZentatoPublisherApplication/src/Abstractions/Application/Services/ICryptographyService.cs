namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface ICryptographyService
    {
        void SetIndexesOfEncryptedKey();
        void Decrypt();
    }
}
