using System;

namespace FenriVo.AspNetCore.Properties {
    static class VersionInfo {
        public const string ProjectName = "ASP.NET Core Support Library";
        public const string ApplicationName = "ASP.NET Core Support Library";
        public const string Version = "0.0.0.5";
        public const string Description = "NT-ware ASP.NET Core Support Library";
    }
}
