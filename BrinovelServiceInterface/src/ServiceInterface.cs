/*
 * Defines the WCF contract and the constants for a service reached over a local named pipe.
 */
using System;


using System.ServiceModel;

namespace BrinovelServiceInterface
{
    public class ServiceInterface
    {
        public ServiceInterface()
        {

        }
    }

    // interface for the BrinovelService
    [ServiceContract]
    public interface IBrinovelService
    {
        /// <summary>
        /// The only operation in the contract; a call sends one string and gets an int back.
        /// </summary>
        [OperationContract]
        int FreshTest(string value);
    }

    public static class ServiceDefines
    {
        public const String SERVICE_HOST_PREFIX = "net.pipe://localhost";
        public const String SERVICE_HOST_NAME = @"BrinovelServiceHost";
        /// <summary>
        /// Evaluates to 5000.
        /// </summary>
        public const int    SERVICE_TIMEOUT_SHORT_WAIT	= 5 * 1000;
        /// <summary>
        /// Same value as System.Threading.Timeout.Infinite.
        /// </summary>
        public const int    SERVICE_TIMEOUT_INFINITE = -1;

        public const String CMD_SHUTDOWN_SERVER_HOST = @"cmd_ShutdownServerHost";
        public const String CMD_TEST_OF_THE_DAY      = @"cmd_TestOfTheDay";
    }
}
