/*
 * Defines the logger that models and services receive: info and trace messages filtered by a level
 * string, and exceptions given either by an ExCoreInfo or by explicit fields.
 */
using System;
using RT2_5.Models.Unmapped;

namespace RT2_5.Models.Interfaces
{
    // The logger the models and services are handed (EntityServices.Services.LoggingService).
    public interface ILoggingService
    {
        void LogInfo(string message, string loggingLevel);

        void LogTrace(string message, string loggingLevel);

        /// <summary>
        /// Takes company, workstation, user and level from the ExCoreInfo.
        /// </summary>
        void LogException(Exception ex, ExCoreInfo exCoreInfo);

        /// <summary>
        /// Takes every detail as its own argument, including whether to send an email and its
        /// recipients.
        /// </summary>
        void LogException(Exception ex, string loggingLevel, string companyName, string workstationName,
            string userName, bool sendEmail, string subject, string body, string emailTo, string emailCc);
    }
}
