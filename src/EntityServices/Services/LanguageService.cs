using System.Collections.Generic;
using EntityServices.Models;
using RT2_5.Models.Interfaces;
using RT2_5.Models.Unmapped;

namespace EntityServices.Services
{
    public static class LanguageService
    {
        // This product ships no language packs: every form keeps its designer labels.
        public static List<Form> GetLanguageLabels(string cultureName, ILoggingService logger, ExCoreInfo exCoreInfo)
        {
            logger?.LogTrace($"LanguageService: no language packs for culture '{cultureName}'.", exCoreInfo?.LoggingLevel);
            return new List<Form>();
        }
    }
}
