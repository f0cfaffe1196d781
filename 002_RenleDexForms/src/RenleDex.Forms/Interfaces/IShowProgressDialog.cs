namespace RenleDex.Forms.Interfaces
{
    public interface IShowProgressDialog
    {
        void showDialog(string message);
        void dissmissDialog();
    }
}
