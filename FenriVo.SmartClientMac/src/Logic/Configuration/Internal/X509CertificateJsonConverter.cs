/*
 * Stores an X509Certificate2 in JSON as its PFX export bytes, and rebuilds it from those bytes
 * with the same password argument used for export.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal
{
	internal sealed class X509CertificateJsonConverter : JsonConverter
	{
		public X509CertificateJsonConverter()
		{
		}

		public override bool CanConvert(Type objectType)
			=> typeof(X509Certificate2).Equals(objectType);

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var bytes = serializer.Deserialize<byte[]>(reader);
			// The Exportable flag lets a certificate read here be exported again when it is next
			// written.
			return new X509Certificate2(bytes, string.Empty, X509KeyStorageFlags.Exportable);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var certificate = (X509Certificate2) value;
			serializer.Serialize(writer, certificate.Export(X509ContentType.Pfx, string.Empty));
		}
	}
}
