using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace SharedLib
{
    /// <summary>
    /// Valid when the value is empty or a phone number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PhoneNullEmptyValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value) => string.IsNullOrEmpty(value as string) || new PhoneAttribute().IsValid(value);
    }

    /// <summary>
    /// Valid when the value is empty or an e-mail address.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EmailNullEmptyValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value) => string.IsNullOrEmpty(value as string) || new EmailAddressAttribute().IsValid(value);
    }

    /// <summary>
    /// Valid when the value is empty or an absolute http(s) or ftp url.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UrlNullEmptyValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value) => string.IsNullOrEmpty(value as string) || new UrlAttribute().IsValid(value);
    }

    /// <summary>
    /// Valid when the value holds letters and white space only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CharacterOnlyValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value) => !(value is string text) || text.All(c => char.IsLetter(c) || char.IsWhiteSpace(c));
    }

    /// <summary>
    /// Valid when the value holds no character that a file name can't hold.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FileInvalidCharactersValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value) => !(value is string text) || text.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }

    /// <summary>
    /// Valid when the value is empty or holds no character that a path can't hold.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FilePathValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value) => !(value is string text) || text.IndexOfAny(Path.GetInvalidPathChars()) < 0;
    }

    /// <summary>
    /// Valid when the value is empty or a dotted IPv4 address.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IPV4ValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value) => string.IsNullOrEmpty(value as string) ||
            ((string)value).Split('.').Length == 4 && IPAddress.TryParse((string)value, out IPAddress address) && address.AddressFamily == AddressFamily.InterNetwork;
    }
}
