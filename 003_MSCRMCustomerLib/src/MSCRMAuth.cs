using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Xml;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;

using Microsoft.Crm.Services.Utility;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;

namespace MSCRMCustomerLib
{
    /// <summary>
    /// Reads connection settings for a Dynamics CRM organisation and opens an organization service
    /// proxy. It first asks the Discovery service for the organisations the user belongs to, then
    /// connects to the endpoint of the one whose unique name matches the configured name.
    /// </summary>
    public class MSCRMAuth
    {
        internal const string EREPLICATOR_PASSWORD_PHRASE = "<password-phrase>";

        // The URI for the Discovery service.
        string _discoveryServiceAddress = string.Empty;

        // CRM Organization Detail 
        string _organizationUniqueName = string.Empty;

        // CRM User Name.
        string _userName = string.Empty;

        // CRM User Password.
        string _password = string.Empty;

        // CRM User Domain.
        string _domain = string.Empty;

        // CRM Organization Version
        string _organizationVersion = string.Empty;


        /// <summary>
        /// Leaves every setting empty. A later ExecuteRun then fails at new Uri(""), which throws
        /// UriFormatException.
        /// </summary>
        public MSCRMAuth()
        {
            // Ensure we use TLS1.2 or at least TLS1.1 for connection.  Let the OS/browser decide it as it may have
            //  registry settings to allow more or less protocol features.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            _discoveryServiceAddress = "";
            _organizationUniqueName = "";
            _userName = "";
            _password = "";
            _domain = "";
        }


        public Version GetOrgVersion()
        {
            return Version.Parse(_organizationVersion);
        }


        /// <summary>
        /// Settings are read from direct child elements of the root element, using lower-case
        /// names. If an element is missing, its value becomes an empty string and no error is
        /// raised here. An empty address or organisation name only fails later, in ExecuteRun or
        /// FindOrganization.
        /// </summary>
        public MSCRMAuth(string strAuthXml)
        {
            try
            {
                XmlDocument xmlAuth = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities that the
                // settings text refers to.
                xmlAuth.XmlResolver = null;
                xmlAuth.LoadXml(strAuthXml);

                _discoveryServiceAddress =
                    xmlAuth.DocumentElement.SelectSingleNode("discoveryserviceaddress") != null ?
                    xmlAuth.DocumentElement.SelectSingleNode("discoveryserviceaddress").InnerText : "";

                _organizationUniqueName =
                    xmlAuth.DocumentElement.SelectSingleNode("organizationuniquename") != null ?
                    xmlAuth.DocumentElement.SelectSingleNode("organizationuniquename").InnerText : "";

                _userName =
                    xmlAuth.DocumentElement.SelectSingleNode("username") != null ?
                    xmlAuth.DocumentElement.SelectSingleNode("username").InnerText : "";

                _domain =
                    xmlAuth.DocumentElement.SelectSingleNode("domain") != null ?
                    xmlAuth.DocumentElement.SelectSingleNode("domain").InnerText : "";

                string sPassword =
                    xmlAuth.DocumentElement.SelectSingleNode("password") != null ?
                    xmlAuth.DocumentElement.SelectSingleNode("password").InnerText : "";

                // A leading '$' marks the password as encrypted, and it is decrypted with the
                // shared phrase. Any other value, including an empty one, is used as plain text.
                if(sPassword.Length > 0 && sPassword[0] == '$')
                {
                    _password = Jallavik.Shared.Common.Crypto.ECryptoManager.DecryptString(sPassword, EREPLICATOR_PASSWORD_PHRASE);
                }
                else
                {
                    _password = sPassword;
                }

                // Ensure we use TLS1.2 or at least TLS1.1 for connection.  Let the OS/browser decide it as it may have
                //  registry settings to allow more or less protocol features.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }

            catch (Exception ex)
            {
                // Any parse or decrypt failure is rethrown as a plain Exception with only the
                // message. The original exception type, stack and inner exception are not kept.
                throw new Exception(ex.Message);
            }
        }


        #region Helper Methods
        /// <summary>
        /// Obtains the organization service proxy for a Microsoft 
        /// Dynamics CRM environment, based upon its organization name. 
        /// </summary>
        /// <returns></returns>
        public OrganizationServiceProxy ExecuteRun()
        {
            // Obtain organization information from the Discovery service. 
            IServiceManagement<IDiscoveryService> serviceManagement = ServiceConfigurationFactory.
                CreateManagement<IDiscoveryService>(new Uri(_discoveryServiceAddress));

            // Get the authentication type.
            AuthenticationProviderType endpointType = serviceManagement.AuthenticationType;

            // Get the credentials.
            AuthenticationCredentials authCredentials = GetCredentials(serviceManagement, endpointType);
            // Both values are reset so that a failed or empty discovery leaves no address and no
            // version from an earlier call.
            string sOrganizationServiceAddress = string.Empty;
            _organizationVersion = string.Empty;



            // Get the discovery service proxy.
            using (DiscoveryServiceProxy discoveryProxy =
                GetProxy<IDiscoveryService, DiscoveryServiceProxy>(serviceManagement, authCredentials))
            {
                // Obtain information about the organizations that the system user belongs to.
                if (discoveryProxy != null)
                {
                    // The discovery proxy has already been checked for null, so the null check
                    // inside DiscoverOrganizations does not trigger here.
                    OrganizationDetailCollection orgCollection = DiscoverOrganizations(discoveryProxy);

                    // Find the configured organization in the collection.
                    OrganizationDetail orgDetail = FindOrganization(_organizationUniqueName, orgCollection.ToArray());

                    // A missing organisation is an error rather than a null result. The message
                    // names the configured unique name so the setting can be checked.
                    if (orgDetail != null)
                    {
                        _organizationVersion = orgDetail.OrganizationVersion;

                        // The organization endpoint comes from discovery, not from the settings.
                        // If it is blank, the method skips the proxy and returns null.
                        sOrganizationServiceAddress = orgDetail.Endpoints[EndpointType.OrganizationService];
                    }
                    else
                    {
                        throw new Exception(String.Format("Could not find organisation '{0}'", _organizationUniqueName));
                    }
                }
            }

            // Obtain organization service proxy.
            if (!string.IsNullOrWhiteSpace(sOrganizationServiceAddress))
            {
                // This example uses the Discovery service's endpoint type. If the organization
                // endpoint is different then the correct address will need to be obtained
                // as above and a new ServiceConfiguration instance obtained.
                IServiceManagement<IOrganizationService> orgAdminService = ServiceConfigurationFactory.
                    CreateManagement<IOrganizationService>(new Uri(sOrganizationServiceAddress));

                // Get the credentials for organization service.
                AuthenticationCredentials organizationCredentials = GetCredentials(orgAdminService, endpointType);

                // Get the organization service proxy. The caller owns it, so it is not disposed here.
                OrganizationServiceProxy organizationProxy = GetProxy<IOrganizationService, OrganizationServiceProxy>
                    (orgAdminService, organizationCredentials);

                // Enable early-bound type support.
                organizationProxy.EnableProxyTypes();

                return organizationProxy;
            }

            // Reached when the discovery proxy was null or the discovered endpoint address was
            // blank. Run then also returns null without throwing.
            return null;
        }

        /// <summary>
        /// Obtain the AuthenticationCredentials based on AuthenticationProviderType.
        /// </summary>
        /// <typeparam name="TService">The IServiceManagement interface type.</typeparam>
        /// <param name="service">The service management object for a IServiceManagement interface</param>
        /// <param name="endpointType">The AuthenticationProviderType of the organization.</param>
        /// <returns>Get filled credentials.</returns>
        private AuthenticationCredentials GetCredentials<TService>(IServiceManagement<TService> service,
            AuthenticationProviderType endpointType)
        {
            // Credentials are filled according to the endpoint's authentication type. Active
            // Directory uses a Windows credential that includes the domain. All other types send
            // the user name and password, plus device credentials where a Microsoft account is
            // involved.
            AuthenticationCredentials authCredentials = new AuthenticationCredentials();

            switch (endpointType)
            {
                case AuthenticationProviderType.ActiveDirectory:
                    authCredentials.ClientCredentials.Windows.ClientCredential =
                        new NetworkCredential(_userName, _password, _domain);
                    break;
                case AuthenticationProviderType.LiveId:
                    authCredentials.ClientCredentials.UserName.UserName = _userName;
                    authCredentials.ClientCredentials.UserName.Password = _password;
                    // LiveId sign-in needs device credentials as supporting credentials next to
                    // the user credentials.
                    authCredentials.SupportingCredentials = new AuthenticationCredentials();
                    authCredentials.SupportingCredentials.ClientCredentials =
                        DeviceIdManager.LoadOrRegisterDevice();
                    break;
                default: // For Federated and OnlineFederated environments.                            
                    authCredentials.ClientCredentials.UserName.UserName = _userName;
                    authCredentials.ClientCredentials.UserName.Password = _password;

                    // The service is configured for User Id authentication, but the user might provide Microsoft
                    // account credentials. If so, the supporting credentials must contain the device credentials.
                    if (endpointType == AuthenticationProviderType.OnlineFederation)
                    {
                        // The identity provider is looked up per user name. Only users who resolve
                        // to a Microsoft account get device credentials; other federated users
                        // send just their user name and password.
                        IdentityProvider provider = service.GetIdentityProvider(authCredentials.ClientCredentials.UserName.UserName);
                        if (provider != null && provider.IdentityProviderType == IdentityProviderType.LiveId)
                        {
                            authCredentials.SupportingCredentials = new AuthenticationCredentials();
                            authCredentials.SupportingCredentials.ClientCredentials = DeviceIdManager.LoadOrRegisterDevice();
                        }
                    }
                    break;
            }

            return authCredentials;
        }


        /// <summary>
        ///  Discover the organizations that the calling user belongs to.
        /// </summary>
        /// <param name="service">A Discovery service proxy instance.</param>
        /// <returns>Array containing detailed information on each organization that 
        /// the user belongs to.</returns>
        public OrganizationDetailCollection DiscoverOrganizations(
            IDiscoveryService service)
        {
            if (service == null) throw new ArgumentNullException("service");
            RetrieveOrganizationsRequest orgRequest = new RetrieveOrganizationsRequest();
            // Default access and the current release ask for the organisation list in the form the
            // current service version returns.
            orgRequest.AccessType = EndpointAccessType.Default;
            orgRequest.Release = OrganizationRelease.Current;
            RetrieveOrganizationsResponse orgResponse =
                (RetrieveOrganizationsResponse)service.Execute(orgRequest);

            return orgResponse.Details;
        }


        /// <summary>
        /// Finds specific organization details in the array of organization instances.
        /// </summary>
        /// <param name="orgUniqueName">The unique name of the organization to find.</param>
        /// <param name="orgDetails">Array of organization detail object instances.</param>
        /// <returns>Organization details or null if the organization was not found.</returns>
        public OrganizationDetail FindOrganization(string orgUniqueName, OrganizationDetail[] orgDetails)
        {
            // An empty or whitespace name throws before any search. The exception's parameter name
            // is descriptive text, not the argument name.
            if (string.IsNullOrWhiteSpace(orgUniqueName))
                throw new ArgumentNullException("Organisation name");

            if (orgDetails == null)
                throw new ArgumentNullException("Organisation details");

            OrganizationDetail orgDetail = null;

            foreach (OrganizationDetail detail in orgDetails)
            {
                // Names are compared case-insensitively with the invariant culture. If two entries
                // share a name, the first one wins; if none match, the result is null.
                if (String.Compare(detail.UniqueName, orgUniqueName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    orgDetail = detail;
                    break;
                }
            }
            return orgDetail;
        }


        /// <summary>
        /// Generic method to obtain discovery/organization service proxy instance.
        /// </summary>
        /// <typeparam name="TService">
        /// Set IDiscoveryService or IOrganizationService type to request discovery or
        /// organization service proxy instance.
        /// </typeparam>
        /// <param name="serviceManagement">An instance of IServiceManagement</param>
        /// <param name="authCredentials">The user's Microsoft Dynamics CRM logon credentials.</param>
        /// <returns></returns>
        private TProxy GetProxy<TService, TProxy>(
            IServiceManagement<TService> serviceManagement,
            AuthenticationCredentials authCredentials)
            where TService : class
            where TProxy : ServiceProxy<TService>
        {
            // Proxies are built by reflection, choosing the constructor by its exact parameter
            // types. A proxy type without the matching two-argument constructor fails here.
            Type classType = typeof(TProxy);

            if (serviceManagement.AuthenticationType !=
                AuthenticationProviderType.ActiveDirectory)
            {
                // Non-Active Directory endpoints must first exchange the credentials for a
                // security token, and the proxy is built from that token. Active Directory proxies
                // take the client credentials directly.
                AuthenticationCredentials tokenCredentials = serviceManagement.Authenticate(authCredentials);
                // Obtain discovery/organization service proxy for Federated, LiveId and OnlineFederated environments. 
                // Instantiate a new class of type using the 2 parameter constructor of type IServiceManagement and SecurityTokenResponse.
                return (TProxy)classType
                    .GetConstructor(new Type[] { typeof(IServiceManagement<TService>), typeof(SecurityTokenResponse) })
                    .Invoke(new object[] { serviceManagement, tokenCredentials.SecurityTokenResponse });
            }

            // Obtain discovery/organization service proxy for ActiveDirectory environment.
            // Instantiate a new class of type using the 2 parameter constructor of type IServiceManagement and ClientCredentials.
            return (TProxy)classType
                .GetConstructor(new Type[] { typeof(IServiceManagement<TService>), typeof(ClientCredentials) })
                .Invoke(new object[] { serviceManagement, authCredentials.ClientCredentials });
        }
        #endregion Helper Methods


        /// <summary>
        /// Turns every failure from ExecuteRun into one Exception whose message holds a summary, a
        /// blank line, and then the fault details or stack trace. Returns null only when ExecuteRun
        /// returned null without an error.
        /// </summary>
        public OrganizationServiceProxy Run()
        {
            OrganizationServiceProxy org = null;

            StringBuilder errorString = new StringBuilder();
            StringBuilder innerState = new StringBuilder();

            try
            {
                org = ExecuteRun();
            }

            // Catch any service fault exceptions that Microsoft Dynamics CRM 
            // throws.
            catch (FaultException<OrganizationServiceFault> ex)
            {
                // Display the details of the inner exception.
                errorString.AppendFormat("Exception: {0}\n", ex.Message);
                // The inner message is appended without a separator, directly after the outer
                // message line.
                errorString.Append(ex.InnerException != null ? ex.InnerException.Message : "");

                innerState.AppendFormat("Timestamp: {0}\n", ex.Detail.Timestamp.ToString());
                innerState.AppendFormat("Code: {0}\n", ex.Detail.ErrorCode.ToString());
                innerState.AppendFormat("Trace: {0}\n", ex.Detail.TraceText);
                innerState.Append(ex.Detail.InnerFault != null ?
                    "Has Inner Fault" : "No Inner Fault");
            }
            // Same for the Discovery service.
            catch (FaultException<DiscoveryServiceFault> dex)
            {
                // Display the details of the inner exception.
                errorString.AppendFormat("Exception: {0}\n", dex.Message);
                errorString.Append(dex.InnerException != null ? dex.InnerException.Message : "");

                innerState.AppendFormat("Timestamp: {0}\n", dex.Detail.Timestamp.ToString());
                innerState.AppendFormat("Code: {0}\n", dex.Detail.ErrorCode.ToString());
                innerState.Append(dex.Detail.InnerFault != null ?
                    "Has Inner Fault" : "No Inner Fault");
            }
            // Catch other exceptions
            catch (System.TimeoutException tex)
            {
                // Display the details of the inner exception.
                errorString.AppendFormat("Exception: {0}\n", tex.Message);
                errorString.Append(tex.InnerException != null ? tex.InnerException.Message : "");
                innerState.AppendFormat("Stack Trace: {0}", tex.StackTrace);
            }
            catch (SecurityTokenValidationException stvex)
            {
                // Display the details of the inner exception.
                errorString.AppendFormat("Exception: {0}\n", stvex.Message);
                errorString.Append(stvex.InnerException != null ? stvex.InnerException.Message : "");
                innerState.AppendFormat("Stack Trace: {0}", stvex.StackTrace);
            }
            catch (SecurityTokenException ex)
            {
                // Display the details of the inner exception.
                errorString.AppendFormat("Exception: {0}\n", ex.Message);
                errorString.Append(ex.InnerException != null ? ex.InnerException.Message : "");
                innerState.AppendFormat("Stack Trace: {0}", ex.StackTrace);
            }
            catch (System.ServiceModel.Security.SecurityAccessDeniedException ex)
            {
                // Display the details of the inner exception.
                errorString.AppendFormat("Exception: {0}\n", ex.Message);
                errorString.Append(ex.InnerException != null ? ex.InnerException.Message : "");
                innerState.AppendFormat("Stack Trace: {0}", ex.StackTrace);
            }
            catch (System.ServiceModel.Security.MessageSecurityException ex)
            {
                // Display the details of the inner exception.
                errorString.AppendFormat("Exception: {0}\n", ex.Message);
                errorString.Append(ex.InnerException != null ? ex.InnerException.Message : "");
                innerState.AppendFormat("Stack Trace: {0}", ex.StackTrace);
            }
            catch (System.ServiceModel.Security.SecurityNegotiationException)
            {
                // A negotiation failure is reported only as bad credentials; its message and inner
                // exception are not included.
                errorString.Append("Invalid username or password.");
            }
            catch (System.Exception ex)
            {
                // Also catches the plain Exception raised by the settings constructor path. Fault
                // details are added only when the inner exception is an organization or discovery
                // service fault.
                errorString.AppendFormat("Exception: {0}\n", ex.Message);
                if (ex.InnerException != null)
                {
                    errorString.Append(ex.InnerException.Message != null ? ex.InnerException.Message : "");

                    FaultException<OrganizationServiceFault> ofex =
                        ex.InnerException as FaultException<OrganizationServiceFault>;

                    if (ofex != null)
                    {
                        innerState.AppendFormat("Timestamp: {0}\n", ofex.Detail.Timestamp.ToString());
                        innerState.AppendFormat("Code: {0}\n", ofex.Detail.ErrorCode.ToString());
                        innerState.AppendFormat("Message: {0}\n", ofex.Detail.Message);
                        innerState.AppendFormat("Trace: {0}\n", ofex.Detail.TraceText);
                        innerState.Append(ofex.Detail.InnerFault != null ? "Has Inner Fault" : "No Inner Fault");
                    }
                    else
                    {
                        FaultException<DiscoveryServiceFault> difex =
                            ex.InnerException as FaultException<DiscoveryServiceFault>;

                        if (difex != null)
                        {
                            innerState.AppendFormat("Timestamp: {0}\n", difex.Detail.Timestamp.ToString());
                            innerState.AppendFormat("Code: {0}\n", difex.Detail.ErrorCode.ToString());
                            innerState.AppendFormat("Message: {0}\n", difex.Detail.Message);
                            innerState.Append(difex.Detail.InnerFault != null ? "Has Inner Fault" : "No Inner Fault");
                        }
                    }
                }
            }

            // Example of the thrown message: "Exception: Timeout\n" followed by "\n\n" and then
            // "Stack Trace: ...".
            if (errorString.Length > 0)
            {
                throw new Exception(String.Format("{0}\n\n{1}", errorString.ToString(), innerState.ToString()));
            }

            return org;
        }
    }
}
