/*
 * Stand-in for DMSoft SkinCrafter, a skinning engine that redraws a program's windows from a skin
 * file. It has only the members SelnoMex calls, and each of them does nothing: it reads no skin
 * file, draws no skin and leaves every window as Windows Forms draws it. It neither checks nor
 * unlocks a licence key.
 */
namespace DMSoft
{
    public class SkinCrafter
    {
        public static void Init()
        {
        }

        public static void Terminate()
        {
        }

        /// <summary>Does nothing: no key is checked, stored or made valid.</summary>
        public void InitLicenKeys(string name, string company, string email, string key)
        {
        }

        public void InitDecoration(bool decorateAll)
        {
        }

        /// <summary>Does nothing: the file is not opened.</summary>
        public void LoadSkinFromFile(string path)
        {
        }

        public void ApplySkin()
        {
        }

        public void DeInitDecoration()
        {
        }

        public void DoNotDecorate(int hwnd)
        {
        }
    }
}
