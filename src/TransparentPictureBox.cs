using System.Windows.Forms;

namespace SelriRen {
    /// <summary>
    /// Picture that lets mouse input fall through to whatever lies beneath it.
    /// </summary>
    public class TransparentPictureBox : PictureBox {
        // Переопределяем метод обработки Windows сообщений (WndProc),
        // чтобы контрол был прозрачным для мыши.
        protected override void WndProc(ref Message m) {
            // Если сообщение WM_NCHITTEST, возвращаем HTTRANSPARENT,
            // чтобы сообщения о клике по контролу проходили к родительскому,
            // а не обрабатывались самим PictureBox.
            const int HTTRANSPARENT = -1;
            // Answering the hit test with HTTRANSPARENT makes Windows send clicks and hover to the
            // window underneath.
            if (m.Msg == 0x84) // WM_NCHITTEST
            {
                m.Result = (System.IntPtr)HTTRANSPARENT;
                return;
            }
            base.WndProc(ref m);
        }
    }
}
