/*
 * Status record that the client exposes as Result: an HTTP-style code plus a message.
 */
namespace Pelvodor.DataModels.PelvodorAPI
{
    public class ServerResult
    {
        public int Code { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return string.Format("{0}", Message);
        }

        public bool IsValid()
        {
            // Only these four codes count as success. A 203 or 206 returns false, as do the 400
            // and 500 codes the client sets on errors.
            if (Code == 200 || Code == 201 || Code == 202 || Code == 204)
                return true;
            else
                return false;
        }
    }
}
