/*
 * Serilog sink that writes each event as one line: the message, prefixed with local time, managed
 * thread ID and LogEncryptHelper's mode tag, is AES-encrypted, Base64-encoded and appended to the
 * file given at construction.
 */
using Serilog.Core;
using Serilog.Events;
using System;
using System.IO;
using System.Threading;

namespace DisplayWidgetCenter
{
    public class CustomLogSink : ILogEventSink
    {
        private readonly string _logPath;

        public CustomLogSink(string logPath)
        {
            _logPath = logPath;
        }

        public void Emit(LogEvent logEvent)
        {
            // Any failure, including a null ciphertext reaching ToBase64String, drops the line
            // silently, so Emit never throws into the caller.
            try
            {
                var now = DateTime.Now;

                string timestamp = now.ToString("yyyy-MM-dd HH:mm:ss.fff"); // [2025-03-19 11:14:02.765][ThreadID: 32][Log level] - Message
                int threadId = Thread.CurrentThread.ManagedThreadId; // Get thread ID
                byte[] encryptMessageBytes = AESEncryptor.EncryptStringToBytes_Aes($"[{timestamp}][ThreadID: {threadId}][{LogEncryptHelper.LogMode}] - {logEvent.RenderMessage()}");

                File.AppendAllText(_logPath, Convert.ToBase64String(encryptMessageBytes) + Environment.NewLine);
            }
            catch (Exception)
            {

            }
        }
    }
}
