/*
 * The tip card for the mini player's button with the same index: a dark card with a short Thai
 * title and line, the on/off chip of the button's feature, and, when given, an avatar and the
 * donate QR picture. VolumeHost places it, fills On and the pictures, and opens and dismisses it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

public class HintCard : FadeForm
{
    public int CardWidth = 300, CardHeight = 92;
    public bool On;
    public byte[] CatBytes, QrBytes;
    readonly int index;

    public HintCard(int index) { this.index = index; }

    /// <summary>
    /// One title and line for each index the bar's buttons use; other indexes give an empty card.
    /// </summary>
    static void Texts(int index, out string title, out string line)
    {
        switch (index)
        {
            case 0: title = "เริ่ม / หยุดอ่านซับ"; line = "กดเพื่อเริ่มจับซับบนจอแล้วแปลเป็นไทย กดอีกครั้งเพื่อหยุด"; return;
            default: title = line = ""; return;
        }
    }

    static void DrawBytes(Graphics g, byte[] bytes, RectangleF r)
    {
        using (MemoryStream ms = new MemoryStream(bytes))
        using (Image img = Image.FromStream(ms))
        {
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(img, r);
        }
    }

    protected override Bitmap Picture()
    {
        Bitmap bmp = PanelPill.Make(CardWidth, CardHeight);
        string title, line;
        Texts(index, out title, out line);
        using (Graphics g = Graphics.FromImage(bmp))
        using (Font head = new Font("Leelawadee UI", 10.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (Font body = new Font("Leelawadee UI", 8.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (Font chip = new Font("Leelawadee UI", 8f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat sfL = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (StringFormat sfC = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (SolidBrush grey = new SolidBrush(Color.FromArgb(255, 160, 164, 176)))
        {
            Back(g, CardWidth, CardHeight, 16);
            float left = 14, right = CardWidth - 14;
            if (CatBytes != null)
            {
                // The avatar is clipped to a circle and ringed in orange, as on the resize card.
                RectangleF av = new RectangleF(14, (CardHeight - 44) / 2f, 44, 44);
                using (GraphicsPath ap = new GraphicsPath())
                {
                    ap.AddEllipse(av);
                    GraphicsState st = g.Save();
                    g.SetClip(ap);
                    DrawBytes(g, CatBytes, av);
                    g.Restore(st);
                }
                using (Pen ring = new Pen(Color.FromArgb(255, 242, 138, 22), 2f)) g.DrawEllipse(ring, av);
                left = av.Right + 12;
            }
            if (QrBytes != null)
            {
                RectangleF qr = new RectangleF(CardWidth - 14 - (CardHeight - 28), 14, CardHeight - 28, CardHeight - 28);
                using (GraphicsPath qp = PanelPill.Round(RectangleF.Inflate(qr, 3, 3), 6)) g.FillPath(Brushes.White, qp);
                DrawBytes(g, QrBytes, qr);
                right = qr.Left - 10;
            }
            TogglePill.DrawChipLike(g, new RectangleF(right - 62, 12, 62, 20), On, chip, sfC);
            g.DrawString(title, head, Brushes.White, new RectangleF(left, 10, right - 62 - 6 - left, 24), sfL);
            g.DrawString(line, body, grey, new RectangleF(left, 38, right - left, CardHeight - 46));
        }
        return bmp;
    }
}
