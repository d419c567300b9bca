/*
 * Appends timestamped text lines to daily log files, one method per kind of log. Four methods
 * build a subfolder under a Log directory in the process's current working directory, create it if
 * it is missing, and name the file after today's year, month and day. The scan-sample method takes
 * its folder from the caller instead. Every method takes the same static lock, opens the file in
 * append mode, writes one line per argument and closes it, so concurrent calls in this process
 * write one after another rather than interleaving.
 */
using System;
using System.IO;

namespace TicketPrinterTool
{
    internal class LogManager
    {

        /// <summary>
        /// Single lock shared by all five writers, so even calls that target different files run
        /// one at a time. It only orders threads within this process, not other processes writing
        /// the same file.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// 程序运行逻辑日志
        /// </summary>
        /// <param name="logs">需记录的日志</param>
        public static void WriteProgramLog(params string[] logs)
        {
            lock (locker)
            {
                // Environment.CurrentDirectory is the working directory, which can differ from the
                // executable's folder if the program is started from elsewhere or changes
                // directory.
                string filepath = Environment.CurrentDirectory + "\\Log";//日志存放文件夹
                //如果目录不存在，则创建目录
                if (!Directory.Exists(filepath + "\\PRG"))
                {
                    // CreateDirectory also creates the parent Log folder when it is missing, so
                    // one call covers both levels.
                    Directory.CreateDirectory(filepath + "\\PRG");
                }
                // The leading string makes every + a string concatenation, so the char '-' is
                // appended as text rather than added to Year as a number. Month and day are not
                // zero-padded, so single-digit values give one-digit parts.
                filepath = filepath +
                                "\\PRG\\" +
                                DateTime.Now.Year + '-' +
                                DateTime.Now.Month + '-' +
                                DateTime.Now.Day +
                                "_program.log";//日志文件名：年-月-日_program.log

                // The true argument appends to an existing file and creates it when absent. With
                // an empty logs array the file is still created, but nothing is written.
                System.IO.StreamWriter writer = new System.IO.StreamWriter(filepath, true);
                //执行循环记录各个日志
                foreach (string log in logs)
                {
                    // Each line gets its own timestamp with four fractional-second digits. In a
                    // custom format string, '/' and ':' become the current culture's date and time
                    // separators.
                    writer.WriteLine(string.Format("[{0}] {1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:ffff"), log));
                }
                //关闭StreamWriter对象
                writer.Close();
            }
        }

        /// <summary>
        /// D30S校验码日志
        /// </summary>
        /// <param name="logs">需记录的日志</param>
        public static void WriteD30S_CheckCode(params string[] logs)
        {
            lock (locker)
            {
                string filepath = Environment.CurrentDirectory + "\\Log";//日志存放文件夹
                //如果目录不存在，则创建目录
                if (!Directory.Exists(filepath + "\\D30S"))
                {
                    Directory.CreateDirectory(filepath + "\\D30S");
                }
                filepath = filepath +
                                "\\D30S\\" +
                                DateTime.Now.Year + '-' +
                                DateTime.Now.Month + '-' +
                                DateTime.Now.Day +
                                "_program.txt";//日志文件名：年-月-日_program.txt

                System.IO.StreamWriter writer = new System.IO.StreamWriter(filepath, true);
                //执行循环记录各个日志
                foreach (string log in logs)
                {
                    // Unlike the program log, the timestamp and the message are separated by a
                    // comma with no brackets.
                    writer.WriteLine(string.Format("{0},{1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:ffff"), log));
                }
                //关闭StreamWriter对象
                writer.Close();
            }
        }


       
        /// <summary>
        /// 设置SN日志
        /// </summary>
        /// <param name="logs">需记录的日志</param>
        public static void WriteSetSN_log(params string[] logs)
        {
            lock (locker)
            {
                string filepath = Environment.CurrentDirectory + "\\Log";//日志存放文件夹
                //如果目录不存在，则创建目录
                if (!Directory.Exists(filepath + "\\SN"))
                {
                    Directory.CreateDirectory(filepath + "\\SN");
                }
                filepath = filepath +
                                "\\SN\\" +
                                DateTime.Now.Year + '-' +
                                DateTime.Now.Month + '-' +
                                DateTime.Now.Day +
                                "_program.txt";//日志文件名：年-月-日_program.txt

                System.IO.StreamWriter writer = new System.IO.StreamWriter(filepath, true);
                //执行循环记录各个日志
                foreach (string log in logs)
                {
                    writer.WriteLine(string.Format("{0},{1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:ffff"), log));
                }
                //关闭StreamWriter对象
                writer.Close();
            }
        }

        public static void WriteException_log(params string[] logs)
        {
            lock (locker)
            {
                string filepath = Environment.CurrentDirectory + "\\Log";//日志存放文件夹
                //如果目录不存在，则创建目录
                if (!Directory.Exists(filepath + "\\Exception"))
                {
                    Directory.CreateDirectory(filepath + "\\Exception");
                }
                filepath = filepath +
                                "\\Exception\\" +
                                DateTime.Now.Year + '-' +
                                DateTime.Now.Month + '-' +
                                DateTime.Now.Day +
                                "_Exception.txt";//日志文件名：年-月-日_Exception.txt

                System.IO.StreamWriter writer = new System.IO.StreamWriter(filepath, true);
                //执行循环记录各个日志
                foreach (string log in logs)
                {
                    writer.WriteLine(string.Format("{0},{1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:ffff"), log));
                }
                //关闭StreamWriter对象
                writer.Close();
            }
        }


        /// <summary>
        /// The caller's folder is used as given and is not created, so it must already exist. The
        /// file name is the date followed directly by log.txt, with no separator.
        /// </summary>
        public static void WriteScanSampleLog(string filepath, params string[] logs)
        {
            lock (locker)
            {
                //日志文件名：年-月-日log.txt
                filepath = filepath + "\\" +
                                DateTime.Now.Year + '-' +
                                DateTime.Now.Month + '-' +
                                DateTime.Now.Day +
                                 "log.txt";

                System.IO.StreamWriter writer = new System.IO.StreamWriter(filepath, true);
                //执行循环记录各个日志
                foreach (string log in logs)
                {
                    writer.WriteLine(string.Format("【{0}】 {1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:ffff"), log));
                }
                //关闭StreamWriter对象
                writer.Close();
            }
        }
    }
}
