namespace RenleDex.Forms.Interfaces
{
    public interface ITranslationManager
    {
        string GetText(string key);
    }
}
