/*
 * Wraps an HttpClient session against the classifier API. ConnectAsync posts credentials to the
 * authentication endpoint and, on a 200 reply with token data, sets an Authorization header on the
 * client kept in _client. The read methods then walk segments, classifiers, tables and classes by
 * building relative URIs from PelvodorEndpoints and passing them to GetAsyncGetResponse, which
 * unwraps the Data of a ServerResponse envelope. The GET methods return null until a connect
 * succeeds. Each async method has a blocking twin that runs it on the thread pool and waits for
 * the result.
 */
using Pelvodor.DataModels.PelvodorAPI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

#pragma warning disable CS0618 // Type or member is obsolete

namespace Pelvodor.DataAccess
{   
    public class PelvodorClient : IDisposable
    {
        /// <summary>
        /// Created anew by each ConnectAsync and disposed and set to null by Disconnect; every
        /// request goes through it.
        /// </summary>
        private HttpClient _client = null;
        /// <summary>
        /// Status of the last operation that set it. Disconnect() resets it to null, but a failed
        /// connect keeps its error here.
        /// </summary>
        private ServerResult _result = null;
        private readonly string _username;
        private readonly string _password;
        /// <summary>
        /// Gate for the GET methods; only a fully successful ConnectAsync sets it to true.
        /// </summary>
        private bool _isConnected;
        private bool _disposed;
        public PelvodorClient(string username, string password)
        {
            _username = username;
            _password = password;
        }

        public string Username => _username;
        public string Password => _password;
        public bool IsConnected => _isConnected;
        public ServerResult Result => _result;

        #region Connect
        /// <summary>
        /// Returns true only when the server answers 200 with a token body. Every other outcome
        /// leaves a code and message in Result: 401 for missing credentials, the server status for
        /// non-200 replies, and 400 for empty token data or any exception.
        /// </summary>
        public async Task<bool> ConnectAsync()
        {
            try
            {
                // Drops any earlier session and result first, so a reconnect never reuses an old
                // client or stale headers.
                Disconnect(false);

                // Set Result with errors if invalid user name or password
                if (Username == null)
                {
                    _result = new ServerResult()
                    {
                        Code = 401,
                        Message = Localization.Resources.MissingUsername
                    };
                }
                else if(Password == null)
                {
                    _result = new ServerResult()
                    {
                        Code = 401,
                        Message = Localization.Resources.MissingPasword
                    };
                }
                else
                {
                    _client = new HttpClient();
                    _client.BaseAddress = new Uri(PelvodorEndpoints.BaseURI);

                    // Form-encoded body carrying a fixed auth_token field plus the user's email
                    // and password.
                    HttpContent content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("pelvodor_auth_token", "YOUR_AUTH_TOKEN"),
                        new KeyValuePair<string, string>("email", Username),
                        new KeyValuePair<string, string>("password",Password),
                    });

                    HttpResponseMessage response = await _client.PostAsync(PelvodorEndpoints.Authentication, content);
                    // Only exactly 200 counts; a 201 or 204 reply takes the else branch and fails
                    // the connect.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Parse response as json
                        string json = await response.Content.ReadAsStringAsync();
                        // Yields null for a body such as "null", which leads to the 400
                        // NoServerData result below.
                        TokenData tokenData= JsonConvert.DeserializeObject<TokenData>(json);

                        // Get authentication type and authentication token bearer
                        if (tokenData != null)
                        {
                            // Set once on this client, these headers go with every later GET and
                            // POST until Disconnect.
                            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(tokenData.TokenType, tokenData.Token);
                            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            _result = new ServerResult()
                            {
                                Code = (int)response.StatusCode,
                                Message = response.ReasonPhrase
                            };
                            _isConnected = true;
                        }
                        else
                        {
                            _result = new ServerResult()
                            {
                                Code = 400,
                                Message = Localization.Resources.NoServerData
                            };
                        }
                    }
                    else
                    { 
                        // Set Result with the status messages
                        _result = new ServerResult()
                        {
                            Code = (int)response.StatusCode,
                            Message = response.ReasonPhrase
                        };             
                    }
                }
            }
            catch(Exception)
            {
                // Set Result with error if exception
                _result = new ServerResult()
                {
                    Code = 400,
                    Message = Localization.Resources.ServerError
                };
            }
            
            // On any failure path the client is disposed but the error result is kept for the
            // caller. For example, a 403 reply leaves Result as 403 with its reason phrase and
            // returns false.
            if(!_isConnected)
            {
                Disconnect(true);
            }

            return _isConnected;            
        }

        public bool Connect()
        {
            // Blocks the calling thread until ConnectAsync completes; ConnectAsync catches its own
            // exceptions, so the outcome arrives as a plain bool.
            return Task.Run(async() => await ConnectAsync()).Result;
        }

        #endregion

        #region Get Classifiers
        public async Task<List<Segment>> GetSegmentsAsync()
        {
            // Returns null without touching Result when not connected.
            if (_isConnected)
            {
                return await GetAsyncGetResponse<List<Segment>>(PelvodorEndpoints.Segments);   
            }
            return null;
        }

        public List<Segment> GetSegments()
        {
            return Task.Run(async() => await GetSegmentsAsync()).Result;
        }

        public async Task<List<Classifier>> GetClassifiersAsync(Segment segment)
        {
            if(_isConnected)
            {
                string uri = PelvodorEndpoints.Classifiers;
                // Filters by segment. For example, a segment with Id 12 gives
                // "/api/classifiers?ContentSegment=12", while a null segment requests all
                // classifiers.
                if (segment != null)
                    uri += $"?ContentSegment={segment.Id}";

                return await GetAsyncGetResponse<List<Classifier>>(uri);
            }
            return null;
        }

        public List<Classifier> GetClassifiers(Segment segment)
        {
            return Task.Run(async() => await GetClassifiersAsync(segment)).Result;
        }   


        #endregion

        #region Get Tables
        public async Task<List<Table>> GetTablesAsync(Classifier classifier)
        {
            // A null classifier or a lost connection returns null and leaves Result unchanged.
            if(_isConnected && classifier != null)
            {
                // For example, a classifier with Id 5 requests "/api/classifiers/5/tables".
                string uri = PelvodorEndpoints.Classifiers +$"/{classifier.Id}/tables";
                return await GetAsyncGetResponse<List<Table>>(uri);
            }
            return null;
        }

        public List<Table> GetTables(Classifier classifier)
        {
            return Task.Run(async() => await GetTablesAsync(classifier)).Result;
        }
        #endregion

        #region Get Classes
        public async Task<List<Class>> GetClassesAsync(Table table)
        {
            if(_isConnected && table != null)
            {
                // For example, a table with ClassifierId 5 and Id 9 requests
                // "/api/classifiers/5/tables/9".
                string uri = PelvodorEndpoints.Classifiers + $"/{table.ClassifierId}/tables/{table.Id}";
                return await GetAsyncGetResponse<List<Class>>(uri);
            }
            return null;
        }

        public List<Class> GetClasses(Table table)
        {
            return Task.Run(async()=> await GetClassesAsync(table)).Result;
        }

        /// <summary>
        /// Same request as the Table overload, built from raw ids, so the only guard is the
        /// connection.
        /// </summary>
        public async Task<List<Class>> GetClassesAsync(int classifier, int table)
        {
            if(_isConnected)
            {
                string uri = PelvodorEndpoints.Classifiers + $"/{classifier}/tables/{table}";
                return await GetAsyncGetResponse<List<Class>>(uri);
            }
            return null;
        }

        public List<Class> GetClasses(int classifier, int table)
        {
            return Task.Run(async() => await GetClassesAsync(classifier, table)).Result;
        }
        #endregion

        #region Helper Metafield Service
        /// <summary>
        /// Posts class ids and returns the Data list from the reply. Result records the HTTP
        /// status, or 400 with the exception message when building or sending the request throws.
        /// </summary>
        public async Task<List<MetafieldMap>> GetClassifierRelationshipMapAsync(int[] classIds)
        {
            ServerResponse<List<MetafieldMap>> serverResponse;
            try
            {
                
                List<KeyValuePair<string, string>> bodyProperties = new List<KeyValuePair<string, string>>();
                // Each id becomes its own "relations[]" pair, so {3, 8} sends two pairs with the
                // same key.
                foreach (var id in classIds)
                {
                    bodyProperties.Add(new KeyValuePair<string, string>("relations[]", id.ToString()));
                }

                HttpResponseMessage response = await _client.PostAsync(PelvodorEndpoints.MetafieldRelations, new FormUrlEncodedContent(bodyProperties.ToArray()));
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    serverResponse = JsonConvert.DeserializeObject<ServerResponse<List<MetafieldMap>>>(responseContent);
                }
                else
                {
                    // A non-200 reply yields an empty envelope, so the method returns null while
                    // Result holds that status.
                    serverResponse = new ServerResponse<List<MetafieldMap>>();
                }
                // Recorded for both 200 and non-200 replies, so Result always reflects this call
                // after a completed request.
                _result = new ServerResult()
                {
                    Code = (int)response.StatusCode,
                    Message = response.ReasonPhrase
                };
            }
            catch (Exception e)
            {
                // Exceptions also end in a null return, with the exception message in Result.
                serverResponse = new ServerResponse<List<MetafieldMap>>();
                _result = new ServerResult()
                {
                    Code = 400,
                    Message = e.Message
                };
            }
            return serverResponse.Data;
        }

        public List<MetafieldMap> GetClassifierRelationshipMap(int[] classIds)
        {
            return Task.Run(async () => await GetClassifierRelationshipMapAsync(classIds)).Result;
        }

        #endregion

        /// <summary>
        /// Public form that also clears Result, unlike the failed-connect path, which keeps it.
        /// </summary>
        public void Disconnect()
        {
            Disconnect(false);
        }
		/// <summary>
		/// keepResult lets ConnectAsync tear down the client while preserving its error for Result.
		/// </summary>
		private void Disconnect(bool keepResult)
		{
            _isConnected = false;
            if(!keepResult)
            {
                _result = null;
            }

            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeat calls no-ops; managed cleanup closes the session and
        /// clears Result.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                Disconnect();
            }

            _disposed = true;
        }

        /// <summary>
        /// Sends a GET and deserializes any body into a ServerResponse, whatever the status code. A
        /// thrown exception records 400, and a null deserialization records 500; in both cases the
        /// method returns null Data.
        /// </summary>
        private async Task<T> GetAsyncGetResponse<T>(string uri) where T : class
        {
            // Get Response
            ServerResponse<T> serverResponse = null;
            try
            {
                HttpResponseMessage response = await _client.GetAsync(uri);
                // The status code is not checked here, so an error reply with a JSON body is
                // parsed like a success.
                string responseContent = await response.Content.ReadAsStringAsync();
                serverResponse = JsonConvert.DeserializeObject<ServerResponse<T>>(responseContent);
            }
            catch (Exception e)
            {
                serverResponse = new ServerResponse<T>();
                _result = new ServerResult()
                {
                    Code = 400,
                    Message = e.Message
                };
            }
            finally
            {
                // Check null response
                if(serverResponse == null)
                {
                    // Reached when deserialization returned null, such as for an empty body. The
                    // catch branch has already assigned an envelope, so its 400 result is not
                    // overwritten by this 500.
                    serverResponse = new ServerResponse<T>();
                    _result = new ServerResult()
                    {
                        Code = 500,
                        Message = "Server response not valid."
                    };
                }
            }        
            // On success Result is not updated, so it still describes the last call that set it.
            return serverResponse.Data;
        }
    }
}
