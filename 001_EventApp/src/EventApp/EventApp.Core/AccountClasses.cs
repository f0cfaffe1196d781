/*
 * Defines four account states as an enum: confirmed, not confirmed, blocked and unauthorized.
 */
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Forms.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;

namespace EventApp
{
    public enum AccountResponseEnum
    {
        Confirmed,
        NotConfirmed,
        BlockedAccount,
        UnAuthorizedAccount
    }
  
}
