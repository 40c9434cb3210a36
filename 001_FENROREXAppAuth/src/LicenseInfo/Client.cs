/*
 * Holds the licence owner's contact details. ExternClient receives ten native strings in the order
 * listed, Client copies them into managed strings, and the extern form is disposed afterwards to
 * free the native memory. The parameterless Client fills every field with an empty string for the
 * default license record.
 */
using System;
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth.LicenseInfo {
    /// <summary>
    /// Информация о пользователе, которому принадлежит лицензия
    /// </summary>
    public interface IClient {
        /// <summary>
        /// Имя
        /// </summary>
        string FirstName { get; }

        /// <summary>
        /// Фамилия
        /// </summary>
        string LastName { get; }

        /// <summary>
        /// Название компании
        /// </summary>
        string Company  { get; }

        /// <summary>
        /// Электронная почта
        /// </summary>
        string Email    { get; }

        /// <summary>
        /// Адрес1
        /// </summary>
        string Address1 { get; }

        /// <summary>
        /// Адрес2
        /// </summary>
        string Address2 { get; }

        /// <summary>
        /// Город
        /// </summary>
        string City     { get; }

        /// <summary>
        /// Штат (RegionOrState)
        /// </summary>
        string State    { get; }

        /// <summary>
        /// Индекс
        /// </summary>
        string PostCode { get; }

        /// <summary>
        /// Страна
        /// </summary>
        string Country  { get; }
    }

    /// <summary>
    /// Sequential layout makes declaration order the marshaled order, so these fields must stay in
    /// the order the native side writes them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ExternClient : IDisposable {
        public ExternString FirstName;
        public ExternString LastName;
        public ExternString Company;
        public ExternString Email;
        public ExternString Address1;
        public ExternString Address2;
        public ExternString City;
        public ExternString State;
        public ExternString PostCode;
        public ExternString Country;

        /// <summary>
        /// Each string frees itself; one the native side left with a null pointer is skipped
        /// without affecting the others.
        /// </summary>
        public void Dispose() {
            FirstName.Dispose();
            LastName.Dispose();
            Company.Dispose();
            Email.Dispose();
            Address1.Dispose();
            Address2.Dispose();
            City.Dispose();
            State.Dispose();
            PostCode.Dispose();
            Country.Dispose();
        }

        /// <summary>
        /// ExternClient is passed by value, so the new Client reads the same native pointers as the
        /// caller's copy.
        /// </summary>
        public IClient ToClient() {
            return new Client(this);
        }
    }
    internal class Client : IClient {
        public Client() {
            FirstName = string.Empty;
            LastName  = string.Empty;
            Company   = string.Empty;
            Email     = string.Empty;
            Address1  = string.Empty;
            Address2  = string.Empty;
            City      = string.Empty;
            State     = string.Empty;
            PostCode  = string.Empty;
            Country   = string.Empty;
        }

        /// <summary>
        /// Must run before the ExternClient is disposed, while its pointers are still valid; an
        /// empty or null native string becomes an empty string.
        /// </summary>
        public Client(ExternClient externClient) {
            FirstName = externClient.FirstName.GetString();
            LastName = externClient.LastName.GetString();
            Company = externClient.Company.GetString();
            Email = externClient.Email.GetString();
            Address1 = externClient.Address1.GetString();
            Address2 = externClient.Address2.GetString();
            City = externClient.City.GetString();
            State = externClient.State.GetString();
            PostCode = externClient.PostCode.GetString();
            Country = externClient.Country.GetString();
        }

        public string FirstName { get; }
        public string LastName  { get; }
        public string Company   { get; }
        public string Email     { get; }
        public string Address1  { get; }
        public string Address2  { get; }
        public string City      { get; }
        public string State     { get; }
        public string PostCode  { get; }
        public string Country   { get; }
    }
}
