/*
 * Contract for a view that can show the access code screen; its single method takes no arguments
 * and returns nothing.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.Core.VirtualTableModels;
using EventApp.HelperClasses;
using Java.IO;
using RenleDex.Forms.Models;
using Plugin.Connectivity;
using System.Net.WebSockets;

namespace EventApp
{
    public interface IDisplayCodeView
    {
        void DisplayAccesCodeScreen();
    }   
}
