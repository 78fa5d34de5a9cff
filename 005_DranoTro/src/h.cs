// The code's hidden string table: each h.bw(N) call stands for a string the program keeps hidden.
// Nothing here decodes it: bw returns N's decimal text, so a result that depends on one of these
// strings holds that number instead.
namespace DranoTro
{
    internal static class h
    {
        public static string bw(int N)
        {
            return N.ToString();
        }
    }
}
