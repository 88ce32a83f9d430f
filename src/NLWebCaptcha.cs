/*
 * Produces a CAPTCHA challenge, keeps its answer text in the ASP.NET session, and renders it as a
 * distorted JPEG image. GenerateCaptchaText builds the text according to the chosen CaptchaTypes
 * value and stores it under session_id, passed through NLCrypts when UseSessionPassword is not
 * empty. CreateCaptchaImage reads the text back from the session, draws it and writes the image to
 * the response. IsCaptchaOK compares user input with the stored text and removes it from the
 * session once it matches. The text must be generated before it is drawn or checked, because both
 * of those steps read the session rather than the field.
 */
namespace ZalviTo;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Text;
using System.Web;

/// <summary>
/// 2020-11-24 - Class - CAPTCHA image generating
/// </summary>
public class NLWebCaptcha {

    /// <summary>
    /// Math stores an addition such as "4 + 5" and expects its sum as the answer, while the other
    /// types store characters that are compared directly.
    /// </summary>
    public enum CaptchaTypes {
        RandomNumber,
        RandomString,
        RandomNumberAndString,
        Math
    }

    /// <summary>
    /// Only GenerateCaptchaText reads this field, but generateImage updates it. A length passed to
    /// CreateCaptchaImage therefore applies to the next generated text, not to the one being drawn.
    /// </summary>
    int textLength = 6;
    const string session_id_default = "NLW_Captcha";
    /// <summary>
    /// This is the session key. A non-empty sessionID in the constructor replaces it, so several
    /// captchas can keep separate answers in one session.
    /// </summary>
    readonly string session_id = session_id_default;
    /// <summary>
    /// System.Random drives only the image distortion and the noise; the answer characters come
    /// from nextTextRandom.
    /// </summary>
    Random random = new Random();
    public string UseSessionPassword = "CHANGE_ME_SESSION_PASSWORD";
    string text;   // captcha text

    // Image 
    int width;
    int height;
    string familyName;
    Bitmap image;

    CaptchaTypes my_type = CaptchaTypes.Math;

    public bool UseCaseSensitive = false;

    // SESSION - STORE and LOAD captcha code ------------------------

    static int nextTextRandom(int maxValue) {
        // Returns a uniform value in 0 to maxValue-1 from the cryptographic generator. A maxValue
        // of 1 or less gives 0 without drawing any bytes.
        if (maxValue <= 1) return 0;

        byte[] buf = new byte[4];
        // limit is the largest multiple of maxValue not above uint.MaxValue, and draws at or above
        // it are rejected so every remainder is equally likely. For maxValue 10, uint.MaxValue
        // 4294967295 leaves remainder 5, so limit is 4294967290 and only the six values from there
        // up are drawn again.
        uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
        uint v;
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
            do {
                rng.GetBytes(buf);
                v = BitConverter.ToUInt32(buf, 0);
            } while (v >= limit);
        }
        return (int)(v % (uint)maxValue);
    }

    void saveToSession(string text) {

        if (string.IsNullOrEmpty(text)) text = string.Empty;

        // loadFromSession applies the reverse call under the same condition, so the text comes
        // back correctly only if UseSessionPassword is the same when loading.
        if (!NLTexts.IsEmptyText(this.UseSessionPassword))
            text = NLCrypts.GetCryptCA24R11_String(text, UseSessionPassword);

        HttpContext.Current.Session[session_id] = text;
    }

    string loadFromSession() {
        string s = NLConvs.PString(HttpContext.Current.Session[session_id]);

        if (!NLTexts.IsEmptyText(this.UseSessionPassword))
            s = NLCrypts.GetDecryptCA24R11_String(s, UseSessionPassword);

        if (string.IsNullOrEmpty(s)) return string.Empty;

        return s;
    }

    /// <summary>
    /// Generating random text and STORING to session
    /// </summary>
    public string GenerateCaptchaText() {
        text = "";
        StringBuilder sb = null;
        string t = null;

        switch (my_type) {
            // RandomNumber --------------------------------------
            case CaptchaTypes.RandomNumber:
                sb = new StringBuilder();

                for (int i = 0; i < textLength; i++)
                    sb.Append(nextTextRandom(10).ToString());

                text = sb.ToString();
                break;

            // RandomString --------------------------------------
            case CaptchaTypes.RandomString:

                sb = new StringBuilder();

                // 'A' plus 0 to 25 gives an uppercase letter. The lowercase test passes for draws
                // 51 to 99, which is 49 of 100 values.
                for (int i = 0; i < textLength; i++) {

                    // we "clever" convert from interior number to ANSI char
                    t = ((char)('A' + nextTextRandom(26))).ToString();

                    // randomize UpCase and LoCase
                    if (nextTextRandom(100) > 50) t = t.ToLower();

                    sb.Append(t);
                }
                text = sb.ToString();
                break;

            // RandomNumberAndString ------------------------------
            case CaptchaTypes.RandomNumberAndString:

                sb = new StringBuilder();

                for (int i = 0; i < textLength; i++) {

                    // randomize number / string
                    t = nextTextRandom(10).ToString();
                    // A digit is drawn first and replaced by a letter on draws 51 to 99, so about
                    // 49% of positions become letters. The digit draw happens either way.
                    if (nextTextRandom(100) > 50) {
                        t = ((char)('A' + nextTextRandom(26))).ToString();

                        // randomize UpCase and LoCase
                        if (nextTextRandom(100) > 50) t = t.ToLower();
                    }

                    sb.Append(t);
                }
                text = sb.ToString();
                break;

            // Math + --------------------------------------------
            case CaptchaTypes.Math:
                // The stored text is the expression itself, such as "3 + 7". Both operands range
                // from 0 to 9, and textLength is not used for this type.
                t = string.Format("{0} + {1}", nextTextRandom(10), nextTextRandom(10));
                text = t;
                break;
            default:
                break;
        }

        this.saveToSession(text);

        return text;
    }

    public string GetCaptchaCode() {
        // The field caches the text for this object and is filled from the session only while
        // empty, so a new instance created per request picks up the stored value.
        if (string.IsNullOrEmpty(text))
            text = this.loadFromSession();

        return text;
    }

    /// <summary>
    /// Checking entered text, if is OK
    /// </summary>
    public bool IsCaptchaOK(string enteredText) {
        bool retVal = false;
        string captchaTxt = this.loadFromSession();

        // An empty session value, for example when the session cookie is not kept, stores a fresh
        // challenge and fails the check.
        if (string.IsNullOrEmpty(captchaTxt)) {
            // default initialization (if, ex. cookies in browser are disabled)
            this.GenerateCaptchaText();
            return false; // !!!
        }

        switch (my_type) {
            // these three variants are the same...
            case CaptchaTypes.RandomNumber:
            case CaptchaTypes.RandomString:
            case CaptchaTypes.RandomNumberAndString:

                if (this.UseCaseSensitive) {
                    retVal = string.Equals(captchaTxt, enteredText);
                } else {
                    // The case-insensitive comparison is ordinal, so "aB3" matches "Ab3".
                    retVal = string.Equals(captchaTxt, enteredText, StringComparison.OrdinalIgnoreCase);
                }
                break;
            case CaptchaTypes.Math:
                // "3 + 7" splits into "3 " and " 7", which are trimmed, parsed and summed to 10.
                // The parsed input must equal that sum.
                string[] strList = captchaTxt.Split('+');
                int actN = 0;
                int sum = 0;

                foreach (string s in strList) {
                    actN = NLConvs.PInt(s.Trim());
                    sum += actN;
                }

                retVal = (NLConvs.PInt(enteredText) == sum);
                break;
            default:
                break;
        }

        // A solved challenge is removed, so its answer passes only once.
        if (retVal) HttpContext.Current.Session.Remove(session_id);

        return retVal;
    }

    /// <summary>
    /// Load and generate captcha image, send it to client output HttpResponse
    /// </summary>
    public void CreateCaptchaImage(HttpResponse resp, int width = 200, int height = 50, string familyName = "Arial", int textLength = 6) {

        if (resp == null) return;

        // The text is reloaded from the session here and overrides the cached field, so the image
        // shows what IsCaptchaOK will check.
        text = this.loadFromSession();

        this.generateImage(width, height, familyName, textLength);

        resp.Clear();
        resp.ContentType = @"image/jpeg";
        // The bitmap is disposed right after saving, so each image needs a new generateImage call.
        image.Save(resp.OutputStream, ImageFormat.Jpeg);

        image.Dispose();
        image = null;
    }

    /// <param name="captcha">Method - type of CAPTCHA</param>
    public NLWebCaptcha(CaptchaTypes captcha, string sessionID = session_id_default) {
        this.my_type = captcha;
        // An empty or null sessionID keeps the default key.
        if (!string.IsNullOrEmpty(sessionID)) this.session_id = sessionID;
    }

    /// <summary>
    /// Launching generation of image (fill "image" property)
    /// </summary>
    void generateImage(int width = 180, int height = 80, string familyName = "Arial", int textLength = 6) {
        this.width = width;
        this.height = height;
        // Lengths below 3 are raised to 3 before being stored for the next generated text.
        if (textLength < 3) textLength = 3;
        this.textLength = textLength;

        try {
            // Creating a throwaway Font checks the family name; if construction throws, the
            // generic serif family is used instead.
            Font ff = new Font(familyName, 12);
            this.familyName = familyName;
            ff.Dispose();
        } catch {
            this.familyName = FontFamily.GenericSerif.Name;
        }

        // Create a new bitmap image
        Bitmap bmp = new Bitmap(this.width, this.height, PixelFormat.Format32bppArgb);
        Graphics g = Graphics.FromImage(bmp);
        g.SmoothingMode = SmoothingMode.AntiAlias;

        // Fill the image background
        Rectangle rect = new Rectangle(0, 0, this.width, this.height);

        HatchBrush hatchBrush = new HatchBrush(
            HatchStyle.SmallConfetti,
            Color.LightGray, Color.White);
        g.FillRectangle(hatchBrush, rect);

        // The loop below decrements before measuring, so the first size tried is the height plus
        // 9. With the 50-pixel default height of CreateCaptchaImage, that is 59.
        float fSize = rect.Height + 10;
        Color hatchC1 = Color.LightGray;
        Color hatchC2 = Color.DarkGray;

        // Add as notification for easy validation
        if (string.IsNullOrEmpty(text)) {
            // With no stored text, a red warning is drawn instead, starting five points larger, as
            // a visible sign that the session value is missing.
            text = "Check cookies!";
            hatchC1 = Color.Red;
            hatchC2 = Color.Red;
            fSize += 5;
        }

        // This will form the basis of our transformations
        Font font;
        SizeF sizef;

        // The font shrinks one point per pass until the measured text fits the image width.
        do {
            fSize--;
            font = new Font(this.familyName, fSize, FontStyle.Bold);
            sizef = g.MeasureString(text, font);
        } while (sizef.Width > rect.Width);

        // string format
        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;

        // A new graphicspath with rectangles randomly warped around        
        GraphicsPath gpath = new GraphicsPath();
        gpath.AddString(text, font.FontFamily, (int)font.Style,
            font.Size, rect, format);

        float fw = 4;

        // Each corner of the warp target moves inward by up to a quarter of the width or height.
        // For a 200-pixel width, random.Next gives 0 to 199, and dividing by 4 gives horizontal
        // offsets of 0 to 49.75.
        PointF[] pf = {
            new PointF(random.Next(rect.Width) / fw,
                random.Next(rect.Height) / fw),
            new PointF(rect.Width - random.Next(rect.Width) / fw,
                random.Next(rect.Height) /fw),
            new PointF(random.Next(rect.Width) /fw,
                rect.Height - random.Next(rect.Height)/fw),
            new PointF(rect.Width - random.Next(rect.Width)/fw,
                rect.Height - random.Next(rect.Height)/fw)
        };

        Matrix m = new Matrix();
        m.Translate(0, 0);
        GraphicsPath unwarped = (GraphicsPath)gpath.Clone();
        gpath.Warp(pf, rect, m, WarpMode.Perspective, 0);
        // libgdiplus (Mono) does not implement Warp and leaves the path empty (points at 0,0
        // only): the text is drawn unwarped then.
        if (gpath.GetBounds().IsEmpty) gpath = unwarped;

        // Draw the background noise
        int lineCount = (int)((rect.Width * rect.Height) / 30f);

        // Draw the text
        hatchBrush = new HatchBrush(
            HatchStyle.LargeConfetti,
            hatchC1, hatchC2);
        g.FillPath(hatchBrush, gpath);

        // Draw the lines
        int max = Math.Max(rect.Width, rect.Height);
        // lineCount is width times height divided by 30, so a 200x50 image gets 333 dots. Each dot
        // is 0 to max/50-1 pixels, which is 0 to 3 at 200 wide, and uses the same brush as the
        // text.
        for (int i = 0; i < lineCount; i++) {
            int x = random.Next(rect.Width);
            int y = random.Next(rect.Height);
            int w = random.Next(max / 50);
            int h = random.Next(max / 50);
            g.FillEllipse(hatchBrush, x, y, w, h);
        }

        font.Dispose();
        hatchBrush.Dispose();
        // Disposing the Graphics leaves the bitmap intact. The bitmap is passed to the image field
        // so that CreateCaptchaImage can save and dispose it.
        g.Dispose();

        // Return the image
        image = bmp;
    }
}
