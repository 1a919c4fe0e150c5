// Stand-in for the framework's PopupNoConnection: the "no connection" / "no video" notice with one close button.
namespace Core.Utils
{
    public class PopupNoConnection : PopupBase
    {
        private const int POP_UP_CLOSED = 0;

        public void OnClosePressed()
        {
            if (m_callback != null) m_callback(POP_UP_CLOSED);
            Close();
        }

        protected override void OnBackPressed()
        {
            OnClosePressed();
        }
    }
}
