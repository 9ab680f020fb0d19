/*
 * Declares an empty public class in the client services namespace, with no members or behavior.
 */
using VALMEBEX.Common;
using VALMEBEX.Client.ViewModels;
using VALMEBEX.Client.OnlineServices;
using Common.Foundation;
using Common.Helpers;

namespace VALMEBEX.Client.Services
{
    public class AppConfig
    {

    }
}
