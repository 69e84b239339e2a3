/*
 * Holds one file for upload: the form field name, the file name and the raw bytes, all set once
 * through the constructor.
 */
namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    public class FileParameter
    {
        public FileParameter(string parameterName, string fileName, byte[] bytes)
        {
            this.ParameterName = parameterName;
            this.FileName = fileName;
            this.Bytes = bytes;
        }

        public string ParameterName { get; set; }
        public string FileName { get; set; }
        public byte[] Bytes { get; set; }
    }
}
