/*
 * Appends a line with the time of day to a daily text file under filePath, in year and month
 * subfolders, and creates any missing folder first.
 */
using System;
using System.IO;

namespace RenbeNor.LIB
{
    static public class saveAsFile
    {
        /// <summary>
        /// Root folder for all log files; changing it sends later writes elsewhere.
        /// </summary>
        public static string filePath = @"C:\POPLog";

        public static void Write(string log)
        {
            //파일경로가 없을때
            if (Directory.Exists(filePath) == false)
            {
                Directory.CreateDirectory(filePath);
            }
            
            //파일경로의 년도값이 없을때
            if (Directory.Exists(filePath + @"\" + DateTime.Now.ToString("yyyy")) == false)
            {
                // A year folder that was just created cannot have a month folder yet, so both are
                // created together.
                Directory.CreateDirectory(filePath + @"\" + DateTime.Now.ToString("yyyy"));

                Directory.CreateDirectory(filePath + @"\" + DateTime.Now.ToString("yyyy") + @"\" + DateTime.Now.ToString("MM"));
            }
            else //파일 경로의 년도값이 있을때
            {
                //파일 경로의 월값이 없을 때
                if (Directory.Exists(filePath + @"\" + DateTime.Now.ToString("yyyy") + @"\" + DateTime.Now.ToString("MM")) == false)
                {
                    Directory.CreateDirectory(filePath + @"\" + DateTime.Now.ToString("yyyy") + @"\" + DateTime.Now.ToString("MM"));
                }

            }
            

            //년도 / 월 / 년도-월-일.txt
            string saveFilePath = filePath + "\\" + DateTime.Now.ToString("yyyy") + "\\" + DateTime.Now.ToString("MM") + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

            //로그 기록
            using (StreamWriter sw = new StreamWriter(saveFilePath, true))
            {
                // Only the time of day goes into the line; the date comes from the file name.
                sw.WriteLine("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + log);
                sw.Close();
            }
        }
    }
}
