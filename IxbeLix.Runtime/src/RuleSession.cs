using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxbeLix.Common;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Internal;
using IxbeLix.Repository;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Licensing;
using IxbeLix.Repository.Regression.Data;
using IxbeLix.Repository.Serialization;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Agenda;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Data.Caching;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Engine.State.Serialization.Xml;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// The core runtime API.
    /// </summary>
    /// <remarks>
    /// This object provides the context through which runtime operations are performed.  All runtime operations, including
    /// access to rules and rule metadata, occur under the context of a <see cref="RuleSession"/> object.  For example, in Chapter 7 of the
    /// <see href="../developerguide/IxbeLixArchitecture.html">Architecture Guide</see>, this object
    /// is the base-most object, present in every scenario that uses the rule engine.
    /// </remarks>
    public sealed class RuleSession : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new <see cref="RuleSession"/> object.
        /// </summary>
        /// <param name="ruleApplicationReference">Reference to the rule application file.</param>
        /// <param name="cacheRetention">The cache retention flags to apply when querying the cache.</param>
        /// <param name="allowCollectionIndent">Indent collections (default = <b>true</b> )</param>
        /// <exception cref="RuntimeException">The rule application defintion contains compile errors.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="RuntimeException">A <see cref="RuleSession"/> cannot be created during rule execution.</exception>
        internal RuleSession(RuleApplicationReference ruleApplicationReference, CacheRetention cacheRetention, bool allowCollectionIndent, IHighResolutionTimer timer = null)
        {
            if (ruleApplicationReference == null) throw new ArgumentNullException("ruleApplicationReference");
            if (cacheRetention == null) throw new ArgumentNullException("cacheRetention");

            // _isExecutingRules is thread-static, so this only blocks creating a session on the
            // thread that is currently running rules. Sessions on other threads are unaffected.
            if (_isExecutingRules)
                throw IntegrationExceptionFactory.SDKCannotCreateEngineObjectOnThreadExecutingRules(GetType().Name);

            // The license is checked before any state is built, so a failed check leaves nothing
            // to dispose.
            CheckLicense();

            _sessionId = Guid.NewGuid();
            _timer = timer ?? new HighResolutionTimer();

            // One compile-statistics object is shared by the cache lookup and the metadata
            // compile, so both record into the same sample set.
            var compileStats = new CompileStatistics(_sessionId, _timer);
            // There are two statistics objects. The cumulative one keeps growing for the whole
            // session. The info-log one is cleared after each info-level report, so every report
            // covers only the most recent operation.
            var cumulativeStats = new RuleSessionStatistics(_sessionId, new Lazy<IRuleApplicationInfo>(() => _metadata.Value), () => Settings, () => RequestId);
            var infoLogStats = new RuleSessionStatistics(_sessionId, new Lazy<IRuleApplicationInfo>(() => _metadata.Value), () => Settings, () => RequestId);

            // The cache lookup is deferred until first use. RequestId is read at that moment, not
            // at construction, so a RequestId set after the constructor still tags the compile
            // statistics.
            _ruleApp = new Lazy<RuleApplicationCacheEntry>(() =>
            {
                compileStats.RequestId = RequestId;
                return RuleApplicationCache.Instance.GetCacheEntry(ruleApplicationReference, cacheRetention, compileStats);
            });

            // The metadata compile is lazy and passes true, so the first compile also publishes
            // its compile statistics report.
            _metadata = new Lazy<IRuleApplicationInfo>(() => CompileMetadata(true, compileStats));

            // SessionState receives factories rather than values, so constructing the session
            // never triggers a compile.
            _state = new SessionState(_sessionId, () => _ruleApp.Value.CompiledApp.ContainerFactory, () => _metadata.Value, cumulativeStats, infoLogStats, () => RequestId);

            _events = new RuleSessionEventManager(this);
            _idleValueStack = new ValueStack();
            _xmlSerializer = new StateContainerXmlSerializer(allowCollectionIndent);

            // Settings are created lazily from the metadata. Subscribing to Changed lets a
            // settings change rebuild the idle dependency scope.
            _settings = new Lazy<RuleSessionSettings>(() =>
            {
                var ruleSessionSettings = RuleSessionSettings.CreateDefault(new Lazy<IRuleApplicationInfo>(() => _metadata.Value));
                ruleSessionSettings.Changed += OnSettingsChanged;
                return ruleSessionSettings;
            });

            // The first idle scope starts at execution lap 0 with no carried-over idle messages.
            _idleScope = new Lazy<DependencyScope>(() => CreateIdleDependencyScope(0, Array.Empty<IdleMessage>()));

            // The element context holds the Lazy itself, not its value. This is why
            // OnSettingsChanged must call UpdateScope after replacing _idleScope.
            _elementContext = new SDKElementContext(this, _idleScope, -1, _idleValueStack);
            _overrideManager = new Lazy<OverrideManager>(() => new OverrideManager(this, _metadata.Value.GetRuleApplicationDef()));
            _dataProvider = new RuleSessionDataProvider(_ruleApp, DataQueryCacheFactory.GetCache());
            _dataManager = new Lazy<DataManager>(() => new DataManager(_idleScope, _metadata.Value, _dataProvider));
        }

        /// <summary>
        /// Instantiates a new <see cref="RuleSession"/> object.
        /// </summary>
        /// <param name="ruleApplicationReference">Reference to the rule application file.  (May be compiled or uncompiled.)</param>
        /// <exception cref="RuntimeException">The rule application defintion contains compile errors.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="RuntimeException">A <see cref="RuleSession"/> cannot be created during rule execution.</exception>
        public RuleSession(RuleApplicationReference ruleApplicationReference, CacheRetention cacheRetention) : this(ruleApplicationReference, cacheRetention, true)
        {
        }

        internal RuleSession(RuleApplicationReference ruleApplicationReference, CacheRetention cacheRetention, IHighResolutionTimer timer)
            : this(ruleApplicationReference, cacheRetention, true, timer)
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="RuleSession"/> object.
        /// </summary>
        /// <param name="ruleApplicationReference">Reference to the rule application file.  (May be compiled or uncompiled.)</param>
        /// <exception cref="RuntimeException">The rule application defintion contains compile errors.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="RuntimeException">A <see cref="RuleSession"/> cannot be created during rule execution.</exception>
        public RuleSession(RuleApplicationReference ruleApplicationReference) : this(ruleApplicationReference, ruleApplicationReference == null ? CacheRetention.Default : ruleApplicationReference.CacheRetention, true)
        {
        }

        internal RuleSession(RuleApplicationReference ruleApplicationReference, IHighResolutionTimer timer) : this(ruleApplicationReference, ruleApplicationReference == null ? CacheRetention.Default : ruleApplicationReference.CacheRetention, true, timer)
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="RuleSession"/> object.
        /// </summary>
        /// <param name="ruleApplicationDefPath">Absolute file path to the rule application file.  (May be compiled or uncompiled.)</param>
        /// <exception cref="RuntimeException">The rule application defintion contains compile errors.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="RuntimeException">A <see cref="RuleSession"/> cannot be created during rule execution.</exception>
        public RuleSession(String ruleApplicationDefPath) : this(new FileSystemRuleApplicationReference(ruleApplicationDefPath), CacheRetention.Default, true)
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="RuleSession"/> object.
        /// </summary>
        /// <param name="ruleApplicationDefPath">Absolute file path to the rule application file.  (May be compiled or uncompiled.)</param>
        /// <param name="cacheRetention"></param>
        /// <exception cref="RuntimeException">The rule application defintion contains compile errors.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="RuntimeException">A <see cref="RuleSession"/> cannot be created during rule execution.</exception>
        public RuleSession(String ruleApplicationDefPath, CacheRetention cacheRetention) : this(new FileSystemRuleApplicationReference(ruleApplicationDefPath), cacheRetention, true)
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="RuleSession"/> object.
        /// </summary>
        /// <param name="ruleApplication">Rule application definition.</param>
        /// <exception cref="RuntimeException">The rule application defintion contains compile errors.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="RuntimeException">A <see cref="RuleSession"/> cannot be created during rule execution.</exception>
        public RuleSession(RuleApplicationDef ruleApplication) : this(new InMemoryRuleApplicationReference(ruleApplication), CacheRetention.Default, true)
        {
        }

        internal RuleSession(RuleApplicationDef ruleApplication, IHighResolutionTimer timer) : this(new InMemoryRuleApplicationReference(ruleApplication), CacheRetention.Default, true, timer)
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="RuleSession"/> object.
        /// </summary>
        /// <param name="ruleApplication">Rule application.</param>
        /// <param name="cacheRetention"></param>
        /// <exception cref="RuntimeException">The rule application defintion contains compile errors.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="RuntimeException">A <see cref="RuleSession"/> cannot be created during rule execution.</exception>
        public RuleSession(RuleApplicationDef ruleApplication, CacheRetention cacheRetention)
            : this(new InMemoryRuleApplicationReference(ruleApplication), cacheRetention, true)
        {
        }

        internal RuleSession(RuleApplicationDef ruleApplication, CacheRetention cacheRetention, IHighResolutionTimer timer)
            : this(new InMemoryRuleApplicationReference(ruleApplication), cacheRetention, true, timer)
        {
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Releases the state held by this session.
        /// </summary>
        public void Dispose()
        {
            // The idle check runs before the disposed check, so disposing during rule execution
            // throws even if the session is already disposed.
            AssertSessionIdle(false);
            if (_disposed) return;

            // _disposed is set last. If disposing the state or the events throws, the session is
            // not marked disposed and Dispose can be retried.
            _state.Dispose(_idleScope, -1);
            _events.Dispose();
            _disposed = true;
        }

        #endregion

        #region Public Static Properties

        /// <summary>
        /// Gets the <see cref="RuleApplicationCache"/> object, which provides
        /// various caching options for compiled <see cref="RuleApplicationDef"/> objects.
        /// </summary>
        public static RuleApplicationCache RuleApplicationCache { get { return RuleApplicationCache.Instance; } }

        /// <summary>
        /// Gets the <see cref="DataQueryCacheProvider"/> object, which provides
        /// options for configuring data query result caching.
        /// </summary>
        public static DataQueryCacheProvider DataQueryCache { get { return DataQueryCacheProvider.Instance; } }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the id of this session.
        /// </summary>
        public Guid Id { get { return _sessionId; } }

        /// <summary>
        /// Gets or sets the ID to associate with the current request.
        /// </summary>
        /// <remarks>
        /// This ID will be returned to the host in messages containing this RuleSession.  For example, for the
        /// DefaultEngineLogger implementation of the <see cref="ILogger"/> interface,  the RequestId appears after
        /// the session ID in parenthesis.  The RequestID can be your own arbitrary string, and can be modified at any time.
        /// Application developers can use this, for example, to associate engine log messages to their own service requests.
        /// </remarks>
        public String RequestId { get; set; }

        /// <summary>
        /// Gets a reference to the IxbeLix Rule Application File with which this session is associated.
        /// </summary>
        public RuleApplicationReference RuleApplication { get { return _ruleApp.Value.Reference; } }

        /// <summary>
        /// Gets or sets whether the compiled rule application uses metadata in the rule execution log.
        /// </summary>
        internal bool UsedMetadataIxbeLixExecutionLog
        {
            get { return _ruleApp.Value.CompiledApp.UsedMetadataIxbeLixExecutionLog; }
            set { _ruleApp.Value.CompiledApp.UsedMetadataIxbeLixExecutionLog = value; }
        }

        /// <summary>
        /// Gets the event manager for event listening.
        /// </summary>
        public RuleSessionEventManager Events { get { return _events; } }

        /// <summary>
        /// Gets the metadata for the RuleApplication with which this session is
        /// associated.
        /// </summary>
        public RuleApplicationDef GetRuleApplicationDef()
        {
            return _metadata.Value.GetRuleApplicationDef();
        }

        /// <summary>
        /// Returns the underlying metadata information for the rule application.
        /// </summary>
        internal IRuleApplicationInfo RuleApplicationInfo { get { return _metadata.Value; } }

        internal RuleSessionDataProvider DataProvider { get { return _dataProvider; } }

        internal SessionState SessionState { get { return _state; } }

        internal bool IsIdle { get { return _state.IsIdle; } }

        internal IHighResolutionTimer Timer { get { return _timer; } }

        /// <summary>
        /// Gets or sets the current settings for this session.
        /// </summary>
        public RuleSessionSettings Settings
        {
            get
            {
                AssertSessionNotDisposedAndIdle(false);
                return _settings.Value;
            }
            set
            {
                AssertSessionNotDisposedAndIdle(false);

                // Settings built for a different rule application are rejected. Only settings
                // whose InfoId matches the current metadata are accepted.
                if (value.RuleApplicationInfo.InfoId != _metadata.Value.InfoId)
                    throw IntegrationExceptionFactory.SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication();

                // The old settings are detached only if they were ever created. Otherwise a
                // replaced settings object could still rebuild the idle scope when it changes.
                if (_settings.IsValueCreated)
                    _settings.Value.Changed -= OnSettingsChanged;

                value.Changed += OnSettingsChanged;

                // The value is wrapped in a Lazy so the field keeps one type for both default and
                // assigned settings.
                _settings = new Lazy<RuleSessionSettings>(() => value);
            }
        }

        /// <summary>
        /// Gets a <see cref="DataManager"/> object that can be used to manage the
        /// resolution of data sources for the session.
        /// </summary>
        public DataManager Data
        {
            get
            {
                AssertSessionNotDisposedAndIdle(false);
                // Reading Overrides forces the OverrideManager to be created, and with it the
                // metadata compile, before the data manager is handed out.
                if (Overrides == null)
                    throw IntegrationExceptionFactory.SDKUnableToApplyOverrides();
                return _dataManager.Value;
            }
        }

        /// <summary>
        /// Gets an <see cref="OverrideManager"/> object that can be used to override
        /// the behavior of rule flows for the purpose of testing.
        /// </summary>
        public OverrideManager Overrides
        {
            get
            {
                AssertSessionNotDisposedAndIdle(false);
                return _overrideManager.Value;
            }
        }

        /// <summary>
        /// Gets a mutable dictionary of user-defined context property values.
        /// </summary>
        public IDictionary<String, Object> ContextProperties
        {
            get
            {
                AssertSessionNotDisposedAndIdle(false);
                // User context properties live under the "__root" key of the state's context
                // property table.
                return _state.ContextProperties["__root"];
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Instantiates and initializes a new <see cref="Entity"/> object in the context of the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="entityName">Uniquely identifies the entity on which the created instance will be based.</param>
        /// <returns>The newly-instantiated <see cref="Entity"/> object.</returns>
        /// <remarks>All top-level <see cref="Entity"/> objects must be instantiated using this method.
        /// Attempts to directly instantiate an <see cref="Entity"/> object using the constructor will fail.
        /// The <see cref="Entity.RemoveFromSession()"/> must be called on a top-level entity object to remove it from the current <see cref="RuleSession"/>.
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while creating the entity instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while creating the entity instance.</exception>
        /// <exception cref="RuleSessionException">An Entity with the specified name could not be found.</exception>
        /// <exception cref="RuleSessionException">The Entity is a non-top-level (nested) Entity and cannot be instantiated directly.</exception>
        /// <exception cref="RuleSessionException">Unable to create entity because the entity state is currently being refreshed.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Entity CreateEntity(String entityName)
        {
            return CreateEntity(entityName, (object)null);
        }

        /// <summary>
        /// Instantiates and initializes a new <see cref="Entity"/> object using the specified state XML in the context of the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="entityName">Uniquely identifies the entity on which the created instance will be based.</param>
        /// <param name="entityState">Entity state value in XML</param>
        /// <returns>The newly-instantiated <see cref="Entity"/> object.</returns>
        /// <remarks>All top-level <see cref="Entity"/> objects must be instantiated using this method.
        /// Attempts to directly instantiate an <see cref="Entity"/> object using the constructor will fail.
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while creating the entity instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while creating the entity instance.</exception>
        /// <exception cref="RuleSessionException">An Entity with the specified name could not be found.</exception>
        /// <exception cref="RuleSessionException">The Entity is a non-top-level (nested) Entity and cannot be instantiated directly.</exception>
        /// <exception cref="RuleSessionException">Unable to create entity because the entity state is currently being refreshed.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Entity CreateEntity(String entityName, String entityState)
        {
            // Empty or whitespace-only XML is rejected as a null argument, before the session
            // state is checked.
            if (string.IsNullOrWhiteSpace(entityState)) { throw LogException(this, new ArgumentNullException("entityState")); }
            return CreateEntity(entityName, (object)entityState, EntityStateType.Xml);
        }

        /// <summary>
        /// Instantiates and initializes a new <see cref="Entity"/> object using the specified state XML in the context of the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="entityName">Uniquely identifies the entity on which the created instance will be based.</param>
        /// <param name="entityState">Entity state value</param>
        /// <param name="stateType">Specifies the type of the entity serialization the <paramref name="entityState"/> parameter contains</param>
        /// <returns>The newly-instantiated <see cref="Entity"/> object.</returns>
        /// <remarks>All top-level <see cref="Entity"/> objects must be instantiated using this method.
        /// Attempts to directly instantiate an <see cref="Entity"/> object using the constructor will fail.
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while creating the entity instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while creating the entity instance.</exception>
        /// <exception cref="RuleSessionException">An Entity with the specified name could not be found.</exception>
        /// <exception cref="RuleSessionException">The Entity is a non-top-level (nested) Entity and cannot be instantiated directly.</exception>
        /// <exception cref="RuleSessionException">Unable to create entity because the entity state is currently being refreshed.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="ArgumentException">The <paramref name="stateType"/> is <see cref="EntityStateType.Xml"/> and the <paramref name="entityState"/> is not <see cref="string"/> type.</exception>
        /// <exception cref="NotSupportedException">The <paramref name="stateType"/> is currently not supported.</exception>
        public Entity CreateEntity(String entityName, String entityState, EntityStateType stateType)
        {
            if (string.IsNullOrWhiteSpace(entityState)) { throw LogException(this, new ArgumentNullException("entityState")); }
            return CreateEntity(entityName, (object)entityState, stateType);
        }

        /// <summary>
        /// Instantiates and initializes a new <see cref="Entity"/> object bound to the specified object in the context of the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="entityName">Uniquely identifies the entity on which the created instance will be based.</param>
        /// <param name="boundValue">Value of the .NET object or string in XML to which to bind the entity (see Remarks).</param>
        /// <returns>The newly-instantiated <see cref="Entity"/> object.</returns>
        /// <remarks>All top-level <see cref="Entity"/> objects must be instantiated using this method.
        /// Attempts to directly instantiate an <see cref="Entity"/> object using the constructor will fail.
        /// The <see cref="Entity.RemoveFromSession()"/> must be called on a top-level entity object to remove it from the current <see cref="RuleSession"/>.
        /// The binding value can be either a .NET object or a data source XML string.
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while creating the entity instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while creating the entity instance.</exception>
        /// <exception cref="RuleSessionException">An Entity with the specified name could not be found.</exception>
        /// <exception cref="RuleSessionException">The Entity is a non-top-level (nested) Entity and cannot be instantiated directly.</exception>
        /// <exception cref="RuleSessionException">Unable to create entity because the entity state is currently being refreshed.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Entity CreateEntity(String entityName, Object boundValue)
        {
            return CreateEntity(entityName, boundValue, EntityStateType.Xml);
        }

        private Entity CreateEntity(String entityName, Object boundValue, EntityStateType stateType)
        {
            // The name check runs before the disposed and idle check. A blank name throws
            // ArgumentNullException even on a disposed session.
            if (string.IsNullOrWhiteSpace(entityName)) { throw LogException(this, new ArgumentNullException("entityName"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                Func<Entity> function = () => _elementContext.CreateEntity(entityName, boundValue, EntityOrigin.RootSDK, stateType);
                // Creation is timed only when the log options include summary statistics.
                // Otherwise the factory runs untimed.
                var entity = Settings.LogOptions.IncludeSummaryStats() ? Statistics.CreateEntityTime.RecordDuration(function, _state.InfoLogStatistics.CreateEntityTime) : function();

                if (Settings.InfoLevelLoggingTypes.HasFlag(InfoLevelLoggingTypes.CreateEntity))
                    Logger.LogInformation(this, RuleSessionStatistics.GetLastCreateEntityRunningTotalAllReport(_state.InfoLogStatistics), true);

                // The info-log statistics are cleared whether or not the info report was written,
                // so they never carry over into the next operation.
                _state.ResetInfoLogStatistics();

                return entity;
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch(Exception exc)
            {
                var msg = exc.Message;
                // An XML parse failure gets a fixed message, so parser text is not surfaced as the
                // creation error.
                if(exc is System.Xml.XmlException) { msg = "Unable to parse Entity State XML."; }
                throw LogException(this, IntegrationExceptionFactory.SdkUnableToCreateEntity(entityName, msg, exc));
            }

        }

        /// <summary>
        /// Instantiates and initializes a new <see cref="Decision"/> object in the context of the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="decisionName">Uniquely identifies the decision on which the created instance will be based.</param>
        /// <returns>The newly-instantiated <see cref="Decision"/> object.</returns>
        /// <remarks>All top-level <see cref="Decision"/> objects must be instantiated using this method.
        /// Attempts to directly instantiate a <see cref="Decision"/> object using the constructor will fail.
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while creating the decision instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while creating the decision instance.</exception>
        /// <exception cref="RuleSessionException">An Entity with the specified name could not be found.</exception>
        /// <exception cref="RuleSessionException">The Entity is a non-top-level (nested) Entity and cannot be instantiated directly.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Decision CreateDecision(String decisionName)
        {
            if (string.IsNullOrWhiteSpace(decisionName)) { throw LogException(this, new ArgumentNullException("decisionName"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                Func<Decision> function = () => _elementContext.CreateDecision(decisionName);
                var decision = Settings.LogOptions.IncludeSummaryStats() ? Statistics.CreateDecisionTime.RecordDuration(function, _state.InfoLogStatistics.CreateDecisionTime) : function();

                if (Settings.InfoLevelLoggingTypes.HasFlag(InfoLevelLoggingTypes.CreateDecision))
                    Logger.LogInformation(this, RuleSessionStatistics.GetLastCreateDecisionRunningTotalAllReport(_state.InfoLogStatistics), true);

                _state.ResetInfoLogStatistics();

                return decision;
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception exc)
            {
                var msg = exc.Message;
                throw LogException(this, IntegrationExceptionFactory.SdkUnableToCreateDecision(decisionName, msg, exc));
            }
        }

        /// <summary>
        /// Removes the specified decision from the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="decision">Decision</param>
        /// <remarks>All Decision objects must be removed from the session to release unmanaged resources.</remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while removing the decision instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while removing the decision instance.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public void RemoveDecision(Decision decision)
        {
            if (decision == null) { throw LogException(this, new ArgumentNullException("decision"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                decision.RemoveFromSession();
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets an existing element in the session by its {DataTypeName}.{Element} path or its Element ID.
        /// </summary>
        /// <param name="elementIdentifier"></param>
        /// <returns>Returns the requested element, otherwise null.</returns>
        /// <exception cref="RuntimeException">A rule execution error occurred while finding the element.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while finding and/or removing the element.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Element GetElement(String elementIdentifier)
        {
            if (string.IsNullOrWhiteSpace(elementIdentifier)) { throw new ArgumentNullException("elementIdentifier");}
            AssertSessionNotDisposedAndIdle(false);

            try
            {
                return _elementContext.GetElement(elementIdentifier);
            }
            // An id that resolves to nothing gives null, as in GetEntity.
            catch (IntegrationException exc) when (exc.RuntimeErrorCode == RuntimeErrorCode.SDKUnableToResolvePath || exc.RuntimeErrorCode == RuntimeErrorCode.SDKUnableToFindElementAtIndexInCollection)
            {
                return null;
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception exc)
            {
                throw LogException(this, IntegrationExceptionFactory.SDKUnableToFindElement(elementIdentifier, exc.Message, exc));
            }
        }

        /// <summary>
        /// Gets an entity instance from the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="elementIdentifierOrInstanceId"></param>
        /// <returns>Returns the requested instance, otherwise null.</returns>
        /// <exception cref="RuntimeException">A rule execution error occurred while getting the instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while getting the instance.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Entity GetEntity(String elementIdentifierOrInstanceId)
        {
            if (string.IsNullOrWhiteSpace(elementIdentifierOrInstanceId)) { throw LogException(this, new ArgumentNullException("elementIdentifierOrInstanceId"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                // false: an entity that cannot be found is not logged here, because the not-found
                // codes below are turned into a null result.
                return GetSdkEntity(elementIdentifierOrInstanceId, false);
            }
            catch (IntegrationException ex)
            {
                // Return null if the element could not be found..
                if (ex.RuntimeErrorCode == RuntimeErrorCode.SDKUnableToResolveEntity ||
                    ex.RuntimeErrorCode == RuntimeErrorCode.SDKUnableToResolvePath ||
                    ex.RuntimeErrorCode == RuntimeErrorCode.SDKElementPathMustBeginWithX)
                {
                    return null;
                }
                LogException(this, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns a <see cref="Collection<IEntity>"/> of all Entity instances in the current <see cref="RuleSession"/>.
        /// </summary>
        /// <returns>The collection of all entity instances in the RuleSession.</returns>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Collection<Entity> GetEntities()
        {
            AssertSessionNotDisposedAndIdle(true);
            // Each call builds new Entity wrappers over a snapshot array of the current
            // containers. Containers added later are not reflected in the returned collection.
            return new Collection<Entity>(_state.GetContainers().Where(container => container.ContainerInfo.ValueClass == ValueClass.EntityContainer).Select(container => new Entity(container.ContainerId, container.ContainerInfo, _elementContext)).ToArray());
        }

        /// <summary>
        /// Removes an entity instance from the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="elementIdentifierOrInstanceId"></param>
        /// <exception cref="RuntimeException">A rule execution error occurred while getting the instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while getting the instance.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public void RemoveEntity(String elementIdentifierOrInstanceId)
        {
            if (string.IsNullOrWhiteSpace(elementIdentifierOrInstanceId)) { throw LogException(this, new ArgumentNullException("elementIdentifierOrInstanceId"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                var entity = GetSdkEntity(elementIdentifierOrInstanceId, false);
                if (entity != null)
                {
                    entity.RemoveFromSession();
                }
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception exc)
            {
                throw LogException(this, IntegrationExceptionFactory.SDKUnableToRemoveEntity(elementIdentifierOrInstanceId, exc.Message, exc));
            }
        }

        /// <summary>
        /// Instantiates and initializes a new <see cref="RuleSet"/> object in the context of the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="ruleSetName">Uniquely identifies the RuleSet on which the created instance will be based.</param>
        /// <returns>The newly-instantiated <see cref="RuleSet"/> object.</returns>
        /// <remarks>All top-level <see cref="RuleSet"/> objects must be instantiated using this method.
        /// Attempts to directly instantiate an <see cref="RuleSet"/> object using the constructor will fail.
        /// The <see cref="RuleSet.StateElement"/>.Container.RemoveFromSessionState() must be called on a top-level ruleset object to remove it from the current <see cref="RuleSession"/>.
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while creating the ruleset instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while creating the ruleset instance.</exception>
        /// <exception cref="RuleSessionException">A RuleSet with the specified name could not be found.</exception>
        /// <exception cref="RuleSessionException">The RuleSet is a non-top-level (nested) RuleSet and cannot be instantiated directly.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public RuleSet CreateIndependentRuleSet(String ruleSetName)
        {
            if (string.IsNullOrWhiteSpace(ruleSetName)) { throw LogException(this, new ArgumentNullException("ruleSetName"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                return _elementContext.CreateIndependentRuleSet(ruleSetName);
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception exc)
            {
                throw LogException(this, IntegrationExceptionFactory.SDKUnableToCreateIndependentRuleSet(ruleSetName, exc.Message, exc));
            }
        }

        /// <summary>
        /// Gets an independent ruleset instance from the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="ruleSetId"></param>
        /// <returns>Returns the requested instance, otherwise null.</returns>
        /// <exception cref="RuntimeException">A rule execution error occurred while getting the instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while getting the instance.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public RuleSet GetIndependentRuleSet(String ruleSetId)
        {
            if (string.IsNullOrWhiteSpace(ruleSetId)) { throw LogException(this, new ArgumentNullException("ruleSetId"));}
            AssertSessionNotDisposedAndIdle(true);
            return GetSdkIndependentRuleSet(ruleSetId);
        }

        /// <summary>
        /// Returns a <see cref="Collection<RuleSet>"/> of all independent ruleset instances in the current <see cref="RuleSession"/>.
        /// </summary>
        /// <returns>The collection of all independent ruleset instances in the RuleSession.</returns>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Collection<RuleSet> GetIndependentRuleSets()
        {
            AssertSessionNotDisposedAndIdle(true);
            // Each independent ruleset container is wrapped using its first ruleset info. First()
            // throws if a container reports no rulesets.
            return new Collection<RuleSet>(_state.GetContainers().Where(container => container.ContainerInfo.IsIndependentRuleSet).Select(container => new RuleSet(container.ContainerId, container.ContainerInfo.RuleSets.First(), _elementContext)).ToArray());
        }

        /// <summary>
        /// Removes an independent ruleset instance from the current <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="ruleSetId"></param>
        /// <exception cref="RuntimeException">A rule execution error occurred while removing the instance.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while removing the instance.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public void RemoveIndependentRuleSet(String ruleSetId)
        {
            if (string.IsNullOrWhiteSpace(ruleSetId)) { throw LogException(this, new ArgumentNullException("ruleSetId"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                var ruleSet = GetSdkIndependentRuleSet(ruleSetId);
                if (ruleSet != null)
                {
                    if (!IsIdle)
                        throw IntegrationExceptionFactory.SDKCannotRemoveEntityFromSessionWhenApplyingRules();

                    ruleSet.StateElement.Container.RemoveFromSessionState(_idleScope.Value, -1, false);
                }
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception exc)
            {
                throw LogException(this, IntegrationExceptionFactory.SDKUnableToRemoveIndependentRuleSet(ruleSetId, exc.Message, exc));
            }
        }

        /// <summary>
        /// Executes rules within all entity instances in the <see cref="RuleSession"/>.
        /// </summary>
        /// <returns>The log of the execution results.  May not be null.</returns>
        /// <remarks>
        /// <para>By default, rule executions applied via this method are logged to <see cref="RuleExecutionLog"/>.  You can change this
        /// behavior to log just the final collection of fired rules or no log at all via the <see cref="RuleSessionSettings"/> class
        /// which can be accessed via the <see cref="Settings"/> property.</para>
        /// <para>This method can only be called after instantiating the initial set of entities using the <see cref="CreateEntity(String)"/> method.
        /// It cannot be called from <see cref="RuleSessionState"/> event handlers.</para>
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while applying rules.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while applying rules.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public RuleExecutionLog ApplyRules()
        {
            // Metrics and the execution log sink run only after rules finish without throwing. A
            // failed run emits neither.
            var log = ApplyRules(CancellationToken.None);
            LogMetrics();
            EmitRuleExecutionLog();
            return log;
        }

        /// <summary>
        /// Executes rules within all entity instances in the <see cref="RuleSession"/>.
        /// </summary>
        /// <returns>The log of the execution results.  May not be null.</returns>
        /// <remarks>
        /// <para>By default, rule executions applied via this method are logged to <see cref="RuleExecutionLog"/>.  You can change this
        /// behavior to log just the final collection of fired rules or no log at all via the <see cref="RuleSessionSettings"/> class
        /// which can be accessed via the <see cref="Settings"/> property.</para>
        /// <para>This method can only be called after instantiating the initial set of entities using the <see cref="CreateEntity(String)"/> method.
        /// It cannot be called from <see cref="RuleSessionState"/> event handlers.</para>
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while applying rules.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while applying rules.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        [TypeMemberDiscriminator(MemberDiscriminator.Async)]
        public async Task<RuleExecutionLog> ApplyRulesAsync()
        {
            // Rule execution itself runs synchronously on the calling thread. Only metric logging
            // and log emission are awaited.
            var log = ApplyRules(CancellationToken.None);
            await LogMetricsAsync().ConfigureAwait(false);
            await EmitRuleExecutionLogAsync().ConfigureAwait(false);
            return log;
        }

        /// <summary>
        /// Executes rules within all entity instances in the <see cref="RuleSession"/>, with the option to set a cancellation token.
        /// </summary>
        /// <param name="cancelToken">Cancellation token that can be used to force rule execution to stop.</param>
        /// <returns>The log of the execution results.  May not be null.</returns>
        /// <remarks>
        /// <para>By default, rule executions applied via this method are logged to <see cref="RuleExecutionLog"/>.  You can change this
        /// behavior to log just the final collection of fired rules or no log at all via the <see cref="RuleSessionSettings"/> class
        /// which can be accessed via the <see cref="Settings"/> property.</para>
        /// <para>This method can only be called after instantiating the initial set of entities using the <see cref="CreateEntity(String)"/> method.
        /// It cannot be called from <see cref="RuleSessionState"/> event handlers.</para>
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while applying rules.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while applying rules.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        internal RuleExecutionLog ApplyRules(CancellationToken cancelToken)
        {
            // The start time is taken before the idle check, so the recorded duration includes
            // that check.
            DateTime startTime = _timer.UtcNow;

            AssertSessionNotDisposedAndIdle(true);

            RuleExecutionLog log = null;
            // The flag is set before executing and cleared in finally. While it is set,
            // constructing another session on this thread throws.
            _isExecutingRules = true;
            try
            {
                log = ExecuteRules(startTime, cancelToken);
                MergeAndPublishExecutionStatistics(null, log);
                return log;
            }
            catch (CompileException)
            {
                // Compile errors propagate unlogged here and are not wrapped. The log stays null,
                // so no completion event fires.
                throw;
            }
            catch (RuntimeException ex)
            {
                LogException(this, ex);
                // A runtime failure still carries its execution log. Assigning it here makes the
                // finally block raise ExecutionComplete for failed runs too.
                log = ex.Log;
                throw;
            }
            catch (Exception ex)
            {
                LogException(this, ex);
                // Any other failure is wrapped. The log stays null, so ExecutionComplete is not
                // raised.
                throw new RuntimeException("An error occurred while applying rules.", ex);
            }
            finally
            {
                if (log != null) _events.OnExecutionComplete(log);
                _isExecutingRules = false;
            }
        }

        /// <summary>
        /// Executes rules within an independent ruleset and all entity instances in the <see cref="RuleSession"/>.
        /// </summary>
        /// <param name="ruleSetName">The name of the ruleset to execute.</param>
        /// <param name="arguments">Argument values, if the ruleset requires arguments.</param>
        /// <returns>The log of the execution results.  May not be null.</returns>
        /// <remarks>
        /// <para>This method will instantiate the specified ruleset, execute it and all other rules that depend on it.
        /// After this method returns, the ruleset instance is removed.</para>
        /// <para>By default, rule executions applied via this method are logged to <see cref="RuleExecutionLog"/>.  You can change this
        /// behavior to log just the final collection of fired rules or no log at all via the <see cref="RuleSessionSettings"/> class
        /// which can be accessed via the <see cref="Settings"/> property.</para>
        /// <para>This method can only be called after instantiating the initial set of entities using the <see cref="CreateEntity(String)"/> method.
        /// It cannot be called from <see cref="RuleSessionState"/> event handlers.</para>
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while applying rules.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while applying rules.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public RuleExecutionLog ExecuteIndependentRuleSet(string ruleSetName, params object[] arguments)
        {
            var log = ExecuteIndependentRuleSet(ruleSetName, CancellationToken.None, arguments);
            LogMetrics();
            EmitRuleExecutionLog();
            return log;
        }

        /// <summary>
        /// Executes rules within an independent ruleset and all entity instances in the <see cref="RuleSession"/>.  
        /// </summary>
        /// <param name="ruleSetName">The name of the ruleset to execute.</param>
        /// <param name="arguments">Argument values, if the ruleset requires arguments.</param>
        /// <returns>The log of the execution results.  May not be null.</returns>
        /// <remarks>
        /// <para>This method will instantiate the specified ruleset, execute it and all other rules that depend on it.
        /// After this method returns, the ruleset instance is removed.</para>
        /// <para>By default, rule executions applied via this method are logged to <see cref="RuleExecutionLog"/>.  You can change this
        /// behavior to log just the final collection of fired rules or no log at all via the <see cref="RuleSessionSettings"/> class
        /// which can be accessed via the <see cref="Settings"/> property.</para>
        /// <para>This method can only be called after instantiating the initial set of entities using the <see cref="CreateEntity(String)"/> method.
        /// It cannot be called from <see cref="RuleSessionState"/> event handlers.</para>
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while applying rules.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while applying rules.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        [TypeMemberDiscriminator(MemberDiscriminator.Async)]
        public async Task<RuleExecutionLog> ExecuteIndependentRuleSetAsync(string ruleSetName, params object[] arguments)
        {
            var executionLog = ExecuteIndependentRuleSet(ruleSetName, CancellationToken.None, arguments);
            await LogMetricsAsync().ConfigureAwait(false);
            await EmitRuleExecutionLogAsync().ConfigureAwait(false);
            return executionLog;
        }

        /// <summary>
        /// Executes rules within an independent ruleset and all entity instances in the <see cref="RuleSession"/>, with the option to set a cancellation token.
        /// </summary>
        /// <param name="ruleSetName">The name of the ruleset to execute.</param>
        /// <param name="cancelToken">Cancellation token that can be used to force rule execution to stop.</param>
        /// <param name="arguments">Argument values, if the ruleset requires arguments.</param>
        /// <returns>The log of the execution results.  May not be null.</returns>
        /// <remarks>
        /// <para>This method will instantiate the specified ruleset, execute it and all other rules that depend on it.
        /// After this method returns, the ruleset instance is removed.</para>
        /// <para>By default, rule executions applied via this method are logged to <see cref="RuleExecutionLog"/>.  You can change this
        /// behavior to log just the final collection of fired rules or no log at all via the <see cref="RuleSessionSettings"/> class
        /// which can be accessed via the <see cref="Settings"/> property.</para>
        /// <para>This method can only be called after instantiating the initial set of entities using the <see cref="CreateEntity(String)"/> method.
        /// It cannot be called from <see cref="RuleSessionState"/> event handlers.</para>
        /// </remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while applying rules.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while applying rules.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        internal RuleExecutionLog ExecuteIndependentRuleSet(string ruleSetName, CancellationToken cancelToken, params object[] arguments)
        {
            // Like ApplyRules, the start time is taken before the idle check.
            DateTime startTime = _timer.UtcNow;

            AssertSessionNotDisposedAndIdle(true);

            RuleSet ruleSet = null;
            try
            {
                // This goes through the public create method, so creation errors are logged and
                // wrapped there.
                ruleSet = CreateIndependentRuleSet(ruleSetName);
                return ExecuteRuleSet(ruleSet, startTime, cancelToken, arguments);
            }
            finally
            {
                // The temporary ruleset instance is removed even if execution throws. A failure to
                // create it leaves nothing to remove.
                if (ruleSet != null) ruleSet.StateElement.Container.RemoveFromSessionState(_idleScope.Value, -1, false);
            }
        }

        /// <summary>
        /// Gets the log of the most recent rule execution in this session.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public RuleExecutionLog LastRuleExecutionLog
        {
            get
            {
                AssertSessionNotDisposedAndIdle(true);
                return _state.LastRuleExecutionLog;
            }
        }

        private IRuleApplicationInfo CompileMetadata(bool mergeAndPublishInfoLogStatsAfterCompile, CompileStatistics compileStats)
        {
            AssertSessionNotDisposedAndIdle(true);
            compileStats.RequestId = RequestId;

            bool didCompile;
            // didCompile reports whether this call actually built the info, as opposed to reusing
            // an already-built one.
            var info = _ruleApp.Value.CompiledApp.GetRuleApplicationInfo(_ruleApp.Value, compileStats, out didCompile);

            // Compile statistics go into both the cumulative and the info-log statistics, filtered
            // by the current log options.
            _state.Statistics.MergeCompileStats(compileStats, Settings.LogOptions);
            _state.InfoLogStatistics.MergeCompileStats(compileStats, Settings.LogOptions);
            
            // Only the first call after construction or after an execution records whether a
            // compile happened. Later calls in the same window are ignored.
            SetPerformedMetadataCompileIfFirstTime(didCompile);
            // The compile report is published only when a compile really ran and the caller asked
            // for it.
            if (didCompile && mergeAndPublishInfoLogStatsAfterCompile)
                PublishCompileStatistics(info);

            return info;
        }

        private bool PerformedMetadataCompile
        {
            // _performedInfoBuild holds 0 when not yet recorded, 1 when no compile ran, and 2 when
            // a compile ran.
            get { return _performedInfoBuild == 2; }
            // Assigning always overwrites the value, unlike
            // SetPerformedMetadataCompileIfFirstTime, which only writes over 0.
            set { Interlocked.Exchange(ref _performedInfoBuild, value ? 2:1); }
        }

        internal void SetPerformedMetadataCompileIfFirstTime(bool didCompile)
        {
            // This writes only when the value is still 0, so the first outcome in a window wins.
            // For example, a compile followed by a cache hit leaves the value at 2.
            Interlocked.CompareExchange(ref _performedInfoBuild,didCompile ? 2:1,0);
        }

        private void OnSettingsChanged(object sender, EventArgs args)
        {
            // If the idle scope has not been built yet, nothing needs to carry over. When it is
            // first created, it reads the new settings.
            if (!_idleScope.IsValueCreated) { return; }

            var rengine = _idleScope.Value.Engine as RuleEngine_Idle;

            // The lap count and pending idle messages are captured from the current idle engine,
            // so the rebuilt scope continues from the same point.
            var lap = rengine.ExecutionLap;
            var lastMessages = rengine.GetMessages();

            // The scope is rebuilt because compile settings and the delegate cache are derived
            // from the log options in the settings.
            _idleScope = new Lazy<DependencyScope>(() => CreateIdleDependencyScope(lap, lastMessages));
            _elementContext.UpdateScope(_idleScope);
        }

        #endregion

        #region Private Methods And Properties

        static void CheckLicense()
        {
            LicenseValidator.Instance.ValidateLicense(LicenseKeyType.irServer);
        }

        private RuleExecutionLog ExecuteRules(DateTime startTime, CancellationToken cancelToken)
        {
            bool resetFromHalt = false;
            // After a run that ended with errors, working memory is reset before the next run, so
            // the new run does not start from the failed run's state.
            if (_state.LastRuleExecutionLog != null && _state.LastRuleExecutionLog.HasErrors)
            {
                _state.ResetWorkingMemory(_idleScope.Value);
            }

            // Compile settings come from the current log options. Changing log options can select
            // a different delegate cache.
            var compileSettings = CompileSettings.Create(_settings.Value.LogOptions);
            var compiledApp = _ruleApp.Value.CompiledApp;
            var delegateCache = compiledApp.GetDelegateCache(compileSettings);

            // Recompile time is reported only for the first execution after a metadata compile.
            // Otherwise it is zero.
            var timeSpanReCompileRuleApplicationInfo = PerformedMetadataCompile ? compiledApp.LastInfoCompileElapsedTime : TimeSpan.Zero;
            var idleEngine = (RuleEngine_Idle)_idleScope.Value.Engine;
            // The lap counter is incremented before the arguments are built. The first execution
            // is lap 1, the second is lap 2.
            idleEngine.ExecutionLap += 1;
            var args = new RuleEngineArguments(_sessionId, _state, _metadata.Value, _settings.Value, compileSettings, _xmlSerializer, _dataProvider, delegateCache, startTime, timeSpanReCompileRuleApplicationInfo, idleEngine.ExecutionLap, idleEngine.GetMessages(), compiledApp.RuleSets, _timer);

            try
            {
                // Reading Overrides forces the override manager to exist before the engine starts.
                if (Overrides == null)
                {
                    throw IntegrationExceptionFactory.SDKUnableToApplyOverrides();
                }

                using (var engine = new RuleEngine(args, true, cancelToken))
                {
                    // From the second execution on, state is prepared for re-execution. The first
                    // lap runs against the fresh state.
                    if (args.ExecutionLap > 1)
                    {
                        _state.PrepareForNextExecute();
                    }

                    engine.Instrument_IdleMessages(args.IdleMessages);

                    // The state is marked as executing. From here until EndExecution, SDK calls
                    // that require an idle session throw.
                    _state.BeginExecution(engine.Id);

                    var frame_Session = engine.TraceConsumer.GetNextFrameId();

                    // Begins the initial round of rule cascading...
                    engine.LogConsumer.Record_RuleEngine_Start(startTime);
                    engine.TraceConsumer.Trace_EngineSession_Start(startTime, 0, frame_Session, cancelToken);

                    try
                    {
                        // Agenda processing is not capped in cycles from here, because
                        // Int32.MaxValue is passed as the limit.
                        engine.ProcessAgendaItems(frame_Session, AgendaClearMode.Everything, Int32.MaxValue);

                        // On later laps, validations and notifications marked for removal are
                        // cleared. The agenda runs again in between, so rules fired by the removal
                        // are applied before notifications are cleared.
                        if (args.ExecutionLap > 1)
                        {
                            var procDepScope = new ProcedureDependencyScope(engine, 0);
                            ValueStack valueStack = new ValueStack();
                            // Marking applied to initial state has already taken place...resubscribe all forward chain events and reapply to do second lap after validations and notifications were cleared
                            engine.SessionState.RemoveMarkedValidationReasons(procDepScope, frame_Session, valueStack);
                            engine.ProcessAgendaItems(frame_Session, AgendaClearMode.Everything, Int32.MaxValue);

                            engine.SessionState.RemoveMarkedNotifications(procDepScope, frame_Session);
                        }
                    }
                    catch (HaltEngineException)
                    {
                        // A halt is not treated as an error. Working memory is reset after the log
                        // is checked.
                        resetFromHalt = true;
                    }
                    catch (StopEngineOnErrorException)
                    {
                        // catch and drop        
                    }
                    catch (Exception exc)
                    {
                        // Unexpected errors are written to the log and the trace instead of
                        // propagating. They surface through the log's HasErrors check.
                        engine.LogConsumer.Log_ErrorMessage(exc);
                        engine.TraceConsumer.TraceError(exc, frame_Session);
                    }
                    finally
                    {
                        DateTime endTime = _timer.UtcNow;
                        engine.LogConsumer.Record_RuleEngine_End(endTime, engine.CurrentCycleCount, timeSpanReCompileRuleApplicationInfo);

                        engine.TraceConsumer.Trace_EngineSession_End(endTime, frame_Session);

                        // EndExecution runs in finally, so the state always returns to idle and
                        // publishes the last execution log, even after an error.
                        _state.EndExecution(engine.Id, engine.TraceConsumer, (ExecutionLogConsumer)engine.LogConsumer);
                    }
                }

                var executionLog = _state.LastRuleExecutionLog;
                // A run with errors throws a RuntimeException that carries the log. A halted run
                // with errors therefore skips the working-memory reset.
                if (executionLog.HasErrors) { throw new RuntimeException(executionLog); }

                if (resetFromHalt)
                {
                    ResetWorkingMemory();
                }

                return executionLog;
            }
            finally
            {
                // The compile flag is cleared after every execution, so later runs report zero
                // recompile time unless metadata compiles again.
                PerformedMetadataCompile = false;
            }
        }

        internal RuleExecutionLog ExecuteRuleSet(RuleSet ruleSet, DateTime startTime, CancellationToken cancelToken, params object[] arguments)
        {
            // Only explicit rulesets can be executed this way. Any other kind throws before the
            // execution flag is set.
            if (!ruleSet.IsExplicit) { throw new NotSupportedException("Execution of non-explicit rulesets is not supported by this method."); }

            RuleExecutionLog log = null;
            _isExecutingRules = true;

            try
            {
                var ruleSetInfo = (IRuleSetInfo)ruleSet.StateElement.ElementInfo;

                // An empty argument array is treated like null, meaning "no arguments". A
                // non-empty array must match the parameter count exactly, for example 2 arguments
                // for 2 parameters.
                if (arguments != null && arguments.Length == 0) { arguments = null; }
                if (arguments != null && arguments.Length != ruleSetInfo.Parameters.Count) { throw LogException(this, IntegrationExceptionFactory.SDKRuleSessionRulesetParameterCountMismatch(arguments.Length.ToString(), ruleSetInfo.Parameters.Count.ToString())); }

                try
                {
                    // true: entity arguments given by ID that cannot be resolved are logged before
                    // they throw.
                    ruleSet.InitializeRuleSetParameters(arguments, elementId => GetSdkEntity(elementId, true), _idleScope.Value, -1, _idleValueStack);
                    // The ruleset is queued on the agenda before execution, so the engine runs it
                    // in the first round.
                    _state.AddToAgenda((IExecutableElement)ruleSet.StateElement);
                    log = ExecuteRules(startTime, cancelToken);
                    // Statistics are tagged with the ruleset's element ID, so the info report
                    // names the ruleset.
                    MergeAndPublishExecutionStatistics(ruleSet.ElementId, log);
                    return log;
                }
                catch (CompileException)
                {
                    throw;
                }
                catch (RuntimeException ex)
                {
                    LogException(this, ex);
                    log = ex.Log;
                    throw;
                }
                catch (Exception ex)
                {
                    LogException(this, ex);
                    throw new RuntimeException("An error occurred while applying rules.", ex);
                }
            }
            finally
            {
                if (log != null) _events.OnExecutionComplete(log);
                _isExecutingRules = false;
            }
        }

        private void MergeAndPublishExecutionStatistics(String elementIdentifier, RuleExecutionLog log)
        {
            Statistics.MergeExecutionStats(log, _dataProvider.CacheDepth, Settings.LogOptions);

            if (Settings.InfoLevelLoggingTypes.HasFlag(InfoLevelLoggingTypes.ExecuteRules))
            {
                _state.InfoLogStatistics.MergeExecutionStats(log, _dataProvider.CacheDepth, Settings.LogOptions);

                Logger.LogInformation(this, RuleSessionStatistics.GetLastRuleExecutionRunningTotalAllReport(_state.InfoLogStatistics, elementIdentifier), true);
            }

            _state.ResetInfoLogStatistics();
        }

        private void PublishCompileStatistics(IRuleApplicationInfo ruleAppInfo)
        {
            // A report is produced only when the info-log statistics hold compile samples.
            if (_state.InfoLogStatistics.MetadataCompileTime.SampleCount > 0 || _state.InfoLogStatistics.FunctionCompileTime.SampleCount > 0)
            {
                var metadataBuildRuleAppInfo = new Lazy<IRuleApplicationInfo>(() => ruleAppInfo);

                var settings = RuleSessionSettings.CreateDefault(metadataBuildRuleAppInfo);
                // The report uses its own settings with summary statistics switched on, so it is
                // produced regardless of the session's log options.
                settings.LogOptions = EngineLogOptions.SummaryStatistics;
                var cumulativeStats = new RuleSessionStatistics(_sessionId, metadataBuildRuleAppInfo, () => settings, () => RequestId);
                cumulativeStats.Load(_state.InfoLogStatistics);
                Logger.LogInformation(this, RuleSessionStatistics.GetLastCompileRunningTotalAllReport(cumulativeStats, false, _ruleApp.Value.Reference.EnableBackgroundCompilation), false);

                // The info-log statistics are cleared only when a report was published.
                _state.ResetInfoLogStatistics();
            }
        }

        private Entity GetSdkEntity(String elementIdentifierOrInstanceId, bool logOnException)
        {
            try
            {
                // A live container ID or instance ID is tried first. Anything else is resolved as
                // an element path.
                var container = _state.GetContainer(elementIdentifierOrInstanceId);
                if (container == null)
                {
                    var element = _elementContext.GetElement(elementIdentifierOrInstanceId);
                    // A path that resolves to a non-entity element fails this cast. The failure is
                    // reported as an unresolved-entity error.
                    return (Entity)element;
                }
                return new Entity(container.ContainerId, container.ContainerInfo, _elementContext);
            }
            catch (Exception ex)
            {
                if (ex is CompileException || ex is RuntimeException)
                {
                    LogException(this, ex);
                    throw;
                }

                // A resolution failure is always rethrown as an SDK resolve error. Whether it is
                // logged first depends on the caller.
                var iex = IntegrationExceptionFactory.SDKUnableToResolveEntity(elementIdentifierOrInstanceId, ex);
                if (logOnException)
                    throw LogException(this, iex);
                throw iex;
            }
        }

        private RuleSet GetSdkIndependentRuleSet(String elementIdentifierOrInstanceId)
        {
            try
            {
                var container = _state.GetContainer(elementIdentifierOrInstanceId);
                if (container == null)
                {
                    // This uses the public GetElement, which logs its own failures before they
                    // reach the catch below.
                    return (RuleSet)GetElement(elementIdentifierOrInstanceId);
                }
                if (!container.ContainerInfo.IsIndependentRuleSet) { throw LogException(this, IntegrationExceptionFactory.SDKUnableToResolveIndependentRuleSet(elementIdentifierOrInstanceId)); }

                return new RuleSet(container.ContainerId, container.ContainerInfo, _elementContext);
            }
            catch (Exception ex)
            {
                if (ex is CompileException || ex is RuntimeException)
                {
                    LogException(this, ex);
                    throw;
                }

                throw LogException(this, IntegrationExceptionFactory.SDKUnableToResolveIndependentRuleSet(elementIdentifierOrInstanceId, ex));
            }
        }

        private void ActivateRuleSets(String ruleSetPath, bool activate)
        {
            // The path is resolved against the metadata, not against live instances, so the change
            // applies to every instance of the type.
            var path = new AuthoredPath(ruleSetPath);
            var element = path.Resolve(_metadata.Value);

            if (!element.IsRuleSet)
                throw new InvalidOperationException("Specified path does not identify a RuleSet.");

            // Ruleset-info activation goes through the state so it reaches all containers of the
            // type.
            _state.ActivateRuleSet((IRuleSetInfo)element, activate, _idleScope.Value, -1);
        }

        private void ActivateRuleSetInstance(String elementIdentifier, bool activate)
        {
            var path = ElementIdentifier.Parse(elementIdentifier);
            // This resolves to one live ruleset instance. Only that instance's activation changes.
            var element = path.ToElement(_elementContext) as RuleSet;

            if (element == null)
                throw new InvalidOperationException("Specified path does not identify a ruleset instance.");

            element.IsActivated = activate;
        }

        private DependencyScope CreateIdleDependencyScope(int executionLap, IdleMessage[] idleMessages)
        {
            var compileSettings = CompileSettings.Create(Settings.LogOptions);
            var compiledApp = _ruleApp.Value.CompiledApp;
            var delegateCache = compiledApp.GetDelegateCache(compileSettings);

            // The idle engine is built with DateTime.MinValue and zero recompile time because it
            // never runs a timed execution.
            var idleEngine = RuleEngine.CreateIdle(new RuleEngineArguments(_sessionId, _state, _metadata.Value, _settings.Value, compileSettings, _xmlSerializer, _dataProvider, delegateCache, DateTime.MinValue, TimeSpan.Zero, executionLap, idleMessages, compiledApp.RuleSets, _timer));
            return new IdleDependencyScope(idleEngine, -1);
        }

        internal void AssertSessionNotDisposedAndIdle(bool logOnError)
        {
            if (_disposed)
            {
                // A disposed session throws ObjectDisposedException before the idle state is
                // checked.
                var disposedException = new ObjectDisposedException(GetType().FullName);
                if (logOnError)
                    LogException(this, disposedException);
                throw disposedException;
            }

            AssertSessionIdle(logOnError);
        }

        internal void AssertSessionIdle(bool logOnError)
        {
            if (!_state.IsIdle)
            {
                var ex = IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
                if (logOnError)
                    LogException(this, ex);
                throw ex;
            }
        }

        internal Exception LogException(Object sender, Exception ex)
        {
            // The rule application name is included only if the metadata already exists, so
            // logging an error never triggers a compile.
            Logger.LogError(sender, ex, _metadata.IsValueCreated ? RuleApplicationInfo.Name : null, RequestId);
            return ex;
        }

        internal string[] GetAllRuleSets()
        {
            // A set removes duplicate authoring paths shared by several data types.
            var ruleSetPaths = new HashSet<string>();

            foreach (var containerInfo in RuleApplicationInfo.DataTypes.OfType<IContainerInfo>())
            {
                // Only default rulesets are returned. Explicit, default-value and independent
                // rulesets are excluded.
                var ruleSets = containerInfo.RuleSets
                    .Where(rs => !rs.IsExplicit && !rs.IsForDefaultValues && !rs.IsIndependent);

                foreach (var ruleSet in ruleSets)
                {
                    ruleSetPaths.Add(ruleSet.AuthoringElementPath);
                }
            }

            var paths = new string[ruleSetPaths.Count];
            ruleSetPaths.CopyTo(paths);
            return paths;
        }

        internal Element GetElement(Element context, String authoringElementPath)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (String.IsNullOrWhiteSpace(authoringElementPath)) throw new ArgumentNullException("authoringElementPath");

            AssertSessionNotDisposedAndIdle(false);

            Func<ORPath, Element, Element> getElement = null;
            getElement = (ORPath path, Element element) =>
                    {
                        // Parents are resolved first, so a path is walked from its root down to
                        // the leaf.
                        if (path.Parent != null)
                        {
                            element = getElement(path.Parent, element);
                            if (element == null) return null;
                        }
                        else if (path.Name == element.Name)
                            return element;

                        element = element.GetChildElement(path.Name);

                        // Collection member indexes in the path are 1-based. For example, member
                        // index 1 selects element [0].
                        if (element != null && path.IsCollectionMember)
                            element = ((Collection)element)[path.MemberIndex - 1];

                        return element;
                    };

            try
            {
                return getElement(ORPath.Parse(authoringElementPath), context);
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception exc)
            {
                throw LogException(this, IntegrationExceptionFactory.SDKUnableToFindElement(authoringElementPath, exc.Message, exc));
            }
        }

        #endregion

        #region Explicit Session State Lifetime Handling

        /// <summary>
        /// Gets the notifications in the current state for this session.
        /// </summary>
        /// <returns>The returned value may be empty, but will not be null.</returns>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Collection<Notification> GetNotifications() { return GetNotifications(true); }

        /// <summary>
        /// Gets the notifications in the current state for this session
        /// </summary>
        /// <param name="activeOnly">Set to <b>true</b> to return inactive notifications as well.</param>
        /// <returns>The returned value may be empty, but not null.</returns>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Collection<Notification> GetNotifications(bool activeOnly)
        {
            AssertSessionNotDisposedAndIdle(true);
            return new Collection<Notification>(_state.GetNotifications(activeOnly));
        }

        /// <summary>
        /// Gets the validations in the current state for this session.
        /// </summary>
        /// <returns>The returned value may be empty, but will not be null.</returns>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Collection<Validation> GetValidations() { return GetValidations(true); }

        /// <summary>
        /// Gets the validations in the current state for this session.
        /// </summary>
        /// <param name="activeOnly">Set to <b>true</b> to return notifications that are no longer active.</param>
        /// <returns>The returned value may be empty, but not null.</returns>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Collection<Validation> GetValidations(bool activeOnly)
        {
            AssertSessionNotDisposedAndIdle(true);
            return new Collection<Validation>(_state.GetValidations(activeOnly));
        }

        /// <summary>
        /// Resets the session state to a set of valid empty entities
        /// </summary>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public void ResetSessionState()
        {
            AssertSessionNotDisposedAndIdle(true);
            _state.Reset(_idleScope.Value, -1);
        }

        /// <summary>
        /// Resets the working memory of the <see cref="RuleSessionState"/>
        /// </summary>
        /// <remarks>Resetting working memory allows a client (or rule) to cause engine state to be updated mid-rule-cycle</remarks>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public void ResetWorkingMemory()
        {
            AssertSessionNotDisposedAndIdle(true);
            _state.ResetWorkingMemory(_idleScope.Value);
        }

        #endregion

        #region Properties on Elements

        /// <summary>
        /// Gets the value of the specified element in the session by it's {DataTypeName}.{Element} path.
        /// </summary>
        /// <param name="elementIdentifier"></param>
        /// <returns></returns>
        /// <remarks>This method only works for fields, collections, collection members, and RuleElements.</remarks>
        /// <exception cref="RuntimeException">A rule execution error occurred while getting the value.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while getting the value.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="RuleSessionException">The element is not a field, collection, collection member, or rule element.</exception>
        public ElementValue GetValue(String elementIdentifier)
        {
            if (string.IsNullOrWhiteSpace(elementIdentifier)) { throw LogException(this, new ArgumentNullException("elementIdentifier"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                var path = ElementIdentifier.Parse(elementIdentifier);
                var element = path.ToElement(_elementContext);

                if (element is Field) { return ((Field)element).Value; }
                if (element is Collection) { return ((Collection)element).Value; }
                if (element is CollectionMember) { return ((CollectionMember)element).Value; }
                if (element is RuleElement) { return ((RuleElement)element).Value; }

                throw LogException(this, IntegrationExceptionFactory.SDKRuleSessionElementHasNoValue(elementIdentifier));
            }
            catch (IntegrationException) { throw; }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception exc)
            {
                throw LogException(this, IntegrationExceptionFactory.SDKUnableToGetValue(elementIdentifier, exc.Message, exc));
            }
        }

        /// <summary>
        /// Sets the value on the specified element in the session by it's {DataTypeName}.{Element} path.
        /// </summary>
        /// <param name="elementIdentifier"></param>
        /// <param name="value"></param>
        /// <exception cref="RuntimeException">A rule execution error occurred while setting the value.</exception>
        /// <exception cref="RuleSessionException">An SDK exception occurred while setting the value.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        /// <exception cref="RuleSessionException">The element is not a field or ruleset parameter.</exception>
        public void SetValue(String elementIdentifier, Object value)
        {
            if (string.IsNullOrWhiteSpace(elementIdentifier)) { throw LogException(this, new ArgumentNullException("elementIdentifier"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                var path = ElementIdentifier.Parse(elementIdentifier);
                var element = path.ToElement(_elementContext);

                if (element is Field)
                    ((Field)element).Value = ElementValue.Create(value);
                else if (element is RuleSetParameter)
                    ((RuleSetParameter)element).Value = ElementValue.Create(value);
                else
                    throw LogException(this, IntegrationExceptionFactory.SDKRuleSessionElementValueCannotBeSet(elementIdentifier));
            }
            catch (IntegrationException) { throw; }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception exc)
            {
                throw LogException(this, IntegrationExceptionFactory.SDKUnableToSetValue(elementIdentifier, exc.Message, exc));
            }
        }

        /// <summary>
        /// Re-retrieves external values for resolved data sources and updates values
        /// within the current <see cref="RuleSession"/>.
        /// </summary>
        /// <remarks>
        /// This method will retrieve all values from data sources, overriding any manually-set values (masking data source
        /// templates <em>does not</em> prevent the source from being read during a refresh operations).  If data source queries
        /// depend on any datum in the state, values are refreshed in dependency order.  So for example, if a query depends on
        /// the value or nullity of any field, that datum must be refreshed prior to the query.  Any resulting value changes will
        /// also flow into subsequent queries.  If values are indeed changed, subsequent rule execution is required to propagate
        /// changes.
        /// </remarks>
        public void RefreshBoundState()
        {
            AssertSessionNotDisposedAndIdle(true);
            IxbeLix.Runtime.Engine.State.StateRefresh.RefreshAll(_idleScope.Value, -1, _idleValueStack);
        }

        /// <summary>
        /// Resets the state of all <see cref="RuleSet"/>s in the session to default activation state((see <see cref="RuleSet.IsActivated"/>)
        /// </summary>
        public void ResetAllRuleSetActivations()
        {
            AssertSessionNotDisposedAndIdle(true);
            _state.ResetActivations();
        }

        /// <summary>
        /// Activates all rule sets in the session that have the specified category assigned to them.
        /// </summary>
        /// <param name="category">Case-insensitive category name</param>
        public void ActivateRuleSetsByCategory(String category)
        {
            if (string.IsNullOrWhiteSpace(category)) { throw LogException(this, new ArgumentNullException("category"));}
            AssertSessionNotDisposedAndIdle(true);
            _state.ActivateCategory(category, true, _idleScope.Value, -1);
        }

        /// <summary>
        /// Deactivates all rule sets in the session that have the specified category assigned to them.
        /// </summary>
        /// <param name="category">Case-insensitive category name</param>
        public void DeactivateRuleSetsByCategory(String category)
        {
            if (string.IsNullOrWhiteSpace(category)) { throw LogException(this, new ArgumentNullException("category"));}
            AssertSessionNotDisposedAndIdle(true);
            _state.ActivateCategory(category, false, _idleScope.Value, -1);
        }

        /// <summary>
        /// Activates the default ruleset across all entity instances of the same type.
        /// </summary>
        /// <param name="ruleSetPath">Default ruleset path that uniquely identifies the ruleset.</param>
        public void ActivateRuleSets(String ruleSetPath)
        {
            if (string.IsNullOrWhiteSpace(ruleSetPath)) { throw LogException(this, new ArgumentNullException("ruleSetPath"));}
            AssertSessionNotDisposedAndIdle(true);
            ActivateRuleSets(ruleSetPath, true);
        }

        /// <summary>
        /// Deactivates the default ruleset across all entity instances of the same type.
        /// </summary>
        /// <param name="ruleSetPath">Default ruleset path that uniquely identifies the ruleset.</param>
        public void DeactivateRuleSets(String ruleSetPath)
        {
            if (string.IsNullOrWhiteSpace(ruleSetPath)) { throw LogException(this, new ArgumentNullException("ruleSetPath"));}
            AssertSessionNotDisposedAndIdle(true);
            ActivateRuleSets(ruleSetPath, false);
        }

        /// <summary>
        /// Activates the specified ruleset in the session by its element ID or {Type1}.{Type2}.{Ruleset} path.
        /// </summary>
        /// <param name="elementIdentifier">Specifies the ruleset element identifier to activate.</param>
        public void ActivateRuleSetInstance(String elementIdentifier)
        {
            if (string.IsNullOrWhiteSpace(elementIdentifier)) { throw LogException(this, new ArgumentNullException("elementIdentifier"));}
            AssertSessionNotDisposedAndIdle(true);
            ActivateRuleSetInstance(elementIdentifier, true);
        }

        /// <summary>
        /// Deactivates the specified ruleset in the session by it's element ID or {Type1}.{Type2}.{Ruleset} path.
        /// </summary>
        /// <param name="elementIdentifier">Specifies the ruleset element identifier to deactivate.</param>
        public void DeactivateRuleSetInstance(String elementIdentifier)
        {
            if (string.IsNullOrWhiteSpace(elementIdentifier)) { throw LogException(this, new ArgumentNullException("elementIdentifier"));}
            AssertSessionNotDisposedAndIdle(true);
            ActivateRuleSetInstance(elementIdentifier, false);
        }

        /// <summary>
        /// Activates all default rulesets across all entity instances of the same type.
        /// </summary>
        public void ActivateAllRuleSets()
        {
            AssertSessionNotDisposedAndIdle(true);
            GetAllRuleSets().ToList().ForEach(rulePath => ActivateRuleSets(rulePath, true));
        }

        /// <summary>
        /// Deactivates all default rulesets across all entity instances.
        /// </summary>
        public void DeactivateAllRuleSets()
        {
            AssertSessionNotDisposedAndIdle(true);
            GetAllRuleSets().ToList().ForEach(rulePath => ActivateRuleSets(rulePath, false));
        }

        #endregion

        #region State Save and Load

        /// <summary>
        /// Saves the current state of the session to the specified file.
        /// </summary>
        /// <remarks>Saving the state excludes the instantiation state of the session.  Temporary fields and ruleset activation states are excluded by default.</remarks>
        /// <param name="path">File path to which the state will be saved.</param>
        /// <exception cref="RuleSessionException">The session state could not be saved.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public void SaveState(String path)
        {
            SaveState(path, false, null);
        }

        /// <summary>
        /// Saves the current state of the session to the specified file.
        /// </summary>
        /// <remarks>Saving the state excludes the instantiation state of the session.</remarks>
        /// <param name="path">File path to which the state will be saved.</param>
        /// <param name="includeTempFieldsAndRuleSetActivations">Saves the state of temporary fields and ruleset activations also.</param>
        /// <exception cref="RuleSessionException">The session state could not be saved.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public void SaveState(String path, bool includeTempFieldsAndRuleSetActivations)
        {
            SaveState(path, includeTempFieldsAndRuleSetActivations, null);
        }

        /// <summary>
        /// Saves the current state of the session from the specified root element to the specified file.
        /// </summary>
        /// <remarks>Saving the state excludes the instantiation state of the session.</remarks>
        /// <param name="path">File path to which the state will be saved.</param>
        /// <param name="includeTempFieldsAndRuleSetActivations">Saves the state of temporary fields and ruleset activations also.</param>
        /// <param name="rootElement">Element within the state graph that represents a root element.</param>
        /// <exception cref="RuleSessionException">The session state could not be saved.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public void SaveState(String path, bool includeTempFieldsAndRuleSetActivations, Element rootElement)
        {
            if (string.IsNullOrWhiteSpace(path)) { throw LogException(this, new ArgumentNullException("path"));}
            AssertSessionNotDisposedAndIdle(true);

            Stream stream;
            // FileMode.Create overwrites an existing file. FileShare.None keeps other readers out
            // while writing.
            try { stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None); }
            catch (Exception ex) { throw LogException(this, IntegrationExceptionFactory.StateUnableToSaveSessionState(ex.Message, ex)); }

            try { SaveState(stream, includeTempFieldsAndRuleSetActivations, rootElement); }
            finally
            {
                // This overload owns the file stream and disposes it. The stream overload leaves
                // disposal to its caller.
                stream.Dispose();
            }
        }

        /// <summary>
        /// Saves the current state of the session to the specified stream.
        /// </summary>
        /// <remarks>Saving the state excludes the instantiation state of the session.</remarks>
        /// <param name="stream">Stream to which to save instantiated entity state.</param>
        /// <param name="includeTempFieldsAndRuleSetActivations">Saves the state of temporary fields and ruleset activations also.</param>
        /// <param name="rootElement">Element within the state graph that represents a root element.</param>
        /// <exception cref="RuleSessionException">The session state could not be saved.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public void SaveState(Stream stream, bool includeTempFieldsAndRuleSetActivations, Element rootElement)
        {
            if (stream == null) { throw LogException(this, new ArgumentNullException("stream"));}
            AssertSessionNotDisposedAndIdle(true);

            try
            {
                Action function = () =>
                {
                    // A null root element serializes the whole session.
                    IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.SessionStateSerializer.Serialize(stream, _idleScope.Value, -1, _idleValueStack, (rootElement == null) ? null : rootElement.ElementId, includeTempFieldsAndRuleSetActivations);
                };

                if (Settings.LogOptions.IncludeSummaryStats())
                    Statistics.SaveRuleSessionStateTime.RecordDuration(function, _state.InfoLogStatistics.SaveRuleSessionStateTime);
                else
                    function();
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception ex)
            {
                throw LogException(this, IntegrationExceptionFactory.StateUnableToSaveSessionState(ex.Message, ex));
            }
        }

        /// <summary>
        /// Loads a previously saved state of the session from the specified file.
        /// </summary>
        /// <param name="path">File path from which to read instantiated entity state.</param>
        /// <returns>Element within the state graph that represents the rule session root or null if rule session root can not be determined.</returns>
        /// <exception cref="RuleSessionException">The session state could not be loaded.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Element LoadState(String path)
        {
            if (string.IsNullOrWhiteSpace(path)) { throw LogException(this, new ArgumentNullException("path"));}
            AssertSessionNotDisposedAndIdle(true);

            Stream stream;
            try
            {
                // FileShare.Read lets other readers open the file while it is loaded.
                stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex)
            {
                throw LogException(this, IntegrationExceptionFactory.StateUnableToLoadSessionState(ex.Message, ex));
            }

            try
            {
                return LoadState(stream);
            }
            finally
            {
                stream.Dispose();
            }
        }

        /// <summary>
        /// Loads a previously saved state of the session from the specified stream.
        /// </summary>
        /// <param name="stream">Stream from which to read instantiated entity state.</param>
        /// <returns>Element within the state graph that represents the rule session root or null if rule session root can not be determined.</returns>
        /// <exception cref="RuleSessionException">The session state could not be loaded.</exception>
        /// <exception cref="ObjectDisposedException">The <see cref="RuleSessionState"/> has been disposed.</exception>
        public Element LoadState(Stream stream)
        {
            if (stream == null) { throw LogException(this, new ArgumentNullException("stream"));}
            AssertSessionNotDisposedAndIdle(true);
            // Bulk load mode is switched on before the state is reset and is always switched off
            // in finally.
            _elementContext.StartBulkLoadState();

            try
            {
                // The current state is cleared before deserializing. A load that fails partway
                // leaves the session reset, not restored.
                _state.Reset(_idleScope.Value, -1);

                var function = new Func<String>(() => IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.SessionStateSerializer.Deserialize(stream, _idleScope.Value, -1));
                var rootElementId = (Settings.LogOptions.IncludeSummaryStats()) ? Statistics.LoadRuleSessionStateTime.RecordDuration(function, _state.InfoLogStatistics.LoadRuleSessionStateTime) : function();
                try
                {
                    // Failing to find the root element does not fail the load. It logs a warning
                    // and returns null, and the loaded state is kept.
                    var rootElement = (rootElementId == null) ? null : GetElement(rootElementId);
                    // Loaded root entities are marked as root origin.
                    if (rootElement is Entity) { ((Entity)rootElement).Container.SetRootOrigin(); }

                    return rootElement;
                }
                catch (Exception ex)
                {
                    Logger.LogWarning(this, "Unable to find root test element while loading Test Scenario: " + ex.Message);
                    return null;
                }
            }
            catch (CompileException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (RuntimeException exc)
            {
                LogException(this, exc);
                throw;
            }
            catch (Exception ex)
            {
                throw LogException(this, IntegrationExceptionFactory.StateUnableToLoadSessionState(ex.Message, ex));
            }
            finally
            {
                _elementContext.StopBulkLoadState(null);
            }
        }

        #endregion

        #region Metrics

        /// <summary>
        /// Provides access to aggregate statistics for rule execution
        /// </summary>
        public RuleSessionStatistics Statistics { get { return _state.Statistics; } }

        #endregion

        #region Status

        /// <summary>
        /// Gets the current status of this session.
        /// </summary>
        public SessionStatus Status
        {
            get
            {
                // Disposed takes priority over the execution check.
                if (_disposed) return SessionStatus.Disposed;
                if (!_state.IsIdle) return SessionStatus.WaitingForResponse;
                return SessionStatus.Idle;
            }
        }

        #endregion

        #region Metric Log

        /// <summary>
        /// Causes Metric Log entries to be produced for all rule executions so far in the session.
        /// Requires <see cref="RuleSessionSettings.MetricServiceName"/> and <see cref="RuleSessionSettings.MetricLogger"/> to be non-null.
        /// </summary>
        internal async Task LogMetricsAsync()
        {
            // Metric logging needs only MetricLogger to be set. The service name is passed through
            // as-is.
            if (Settings.MetricLogger == null)
                return;

            // The metrics license is checked only when a metric logger is configured.
            LicenseValidator.Instance.ValidateLicense(LicenseKeyType.Metrics);

            var metrics = GetMetrics();
            await Settings.MetricLogger.LogMetricsAsync(Settings.MetricServiceName, RuleApplicationInfo.Name, Id, metrics);
        }

        /// <summary>
        /// Causes Metric Log entries to be produced for all rule executions so far in the session.
        /// Requires <see cref="RuleSessionSettings.MetricServiceName"/> and <see cref="RuleSessionSettings.MetricLogger"/> to be non-null.
        /// </summary>
        internal void LogMetrics()
        {
            if (Settings.MetricLogger == null)
                return;

            LicenseValidator.Instance.ValidateLicense(LicenseKeyType.Metrics);

            var metrics = GetMetrics();
            Settings.MetricLogger.LogMetrics(Settings.MetricServiceName, RuleApplicationInfo.Name, Id, metrics);
        }

        private Metric[] GetMetrics()
        {
            // Only containers whose info declares metric values produce a metric.
            return _state.GetContainers().Where(container => container.ContainerInfo.ContainsMetricValues).Select(container => container.CreateMetric(Settings.MetricServiceName, Id, RuleApplicationInfo.Name, _ruleApp.Value.CompiledApp, _elementContext)).ToArray();
        }

        #endregion

        #region Rule Execution Log Sink

        internal Task EmitRuleExecutionLogAsync()
        {
            // With no sink configured, an already-completed task is returned.
            if (Settings.RuleExecutionLogSink == null)
                return Task.CompletedTask;

            // This reads LastRuleExecutionLog, which requires the session to be idle and not
            // disposed.
            return Settings.RuleExecutionLogSink.EmitLogAsync(Settings.RuleExecutionLogSinkServiceName, RuleApplicationInfo.Name, Id, LastRuleExecutionLog, Statistics);
        }

        internal void EmitRuleExecutionLog()
        {
            Settings.RuleExecutionLogSink?.EmitLog(Settings.RuleExecutionLogSinkServiceName, RuleApplicationInfo.Name, Id, LastRuleExecutionLog, Statistics);
        }

        #endregion

        #region Debug-Only Properties

        internal RuleSessionDebug Debug
        {
            // Each access builds a new debug view over the current session.
            get { return new RuleSessionDebug(this); }
        }

        internal class RuleSessionDebug
        {
            readonly SessionState _state;
            readonly IRuleApplicationInfo _ruleAppInfo;
            readonly RuleSession _ruleSession;

            public RuleSessionDebug(RuleSession ruleSession)
            {
                _ruleSession = ruleSession;
                _state = ruleSession._state;
                // Reading RuleApplicationInfo here forces the metadata compile.
                _ruleAppInfo = ruleSession.RuleApplicationInfo;
            }

            IEnumerable<IAgendaItem> AgendaItems
            {
                get
                {
                    return _state.GetAgendaItems();
                }
            }
            public IEnumerable<IAgendaItem> RootAgendaItems
            {
                get
                {
                    // The agenda is copied to a list before filtering, so the result does not
                    // reread the live agenda.
                    var agendaItems = AgendaItems.ToList();
                    return agendaItems.Where(item => item.Element is RootStateElement);
                }
            }

            public int AgendaCount()
            {
                return AgendaItems.Count();
            }
            public int AgendaCount(Element field)
            {
                var agendaItems = AgendaItems.ToList();
                // A count matches on both container and info ID, so the same element in another
                // instance is not counted.
                return agendaItems.Count(item => item.Element.Container.Equals(field.StateElement.Container) && item.Element.InfoId == field.StateElement.InfoId);
            }

            internal bool AgendaContains(IStateElement elRef)
            {
                return AgendaContains(elRef.ContainerId, elRef.InfoId);
            }

            internal bool AgendaContains(Guid containerId, int infoId)
            {
                return AgendaItems.Any(item => item.Element.ContainerId == containerId && item.Element.InfoId == infoId);
            }

            string DescribeElement(IExecutableElement elRef)
            {
                var container = _state.GetContainer(elRef.ContainerId);
                var info = _ruleAppInfo.GetInfoById(elRef.InfoId);

                return string.Format("{0}({1}).{2}", container.InstanceId, container.ContainerInfo, info);
            }

            /// <summary>
            /// Builds a table describing the engine agenda
            /// </summary>
            internal void DumpAgendaToDebug()
            {
                var list = new FormattedTextTable();
                foreach (var item in AgendaItems)
                {
                    list.AddRow();

                    list.AddCell("Element", DescribeElement(item.Element));
                    list.AddCell("Ring", item.RingNumber);
                    list.AddCell("IntraRing", item.IntraRingSequence);
                }
            }

            /// <summary>
            /// Gets to total count of value dependencies
            /// </summary>
            /// <returns></returns>
            internal int GetValueDependencyCount()
            {
                return ValueDependencyTable.Count();
            }

            /// <summary>
            /// Indicates whether the specified dependency exists in the engine
            /// </summary>
            /// <param name="pubElRef"></param>
            /// <param name="subElRef"></param>
            /// <returns></returns>
            internal bool DependencyExists(IStateElement pubElRef, IStateElement subElRef)
            {
                return ValueDependencyTable.Any(record => record.PublishingContainerId == pubElRef.ContainerId &&
                                                         record.PublishingInfoId == pubElRef.InfoId &&
                                                         record.SubscribingContainerId == subElRef.ContainerId &&
                                                         record.SubscribingInfoId == subElRef.InfoId);
            }

            internal bool NoDependencyExists(IStateElement pubElRef, IStateElement subElRef)
            {
                return !ValueDependencyTable.Any(record => record.PublishingContainerId == pubElRef.ContainerId &&
                                                         record.PublishingInfoId == pubElRef.InfoId &&
                                                         record.SubscribingContainerId == subElRef.ContainerId &&
                                                         record.SubscribingInfoId == subElRef.InfoId);
            }

            /// <summary>
            /// Gets the number of dependencies between the specified elements.
            /// </summary>
            /// <param name="pubContainerId"></param>
            /// <param name="pubInfoId"></param>
            /// <param name="subContainerId"></param>
            /// <param name="subInfoId"></param>
            /// <returns></returns>
            internal int GetValueDependencyCount(Guid pubContainerId, Int32 pubInfoId, Guid subContainerId, Int32 subInfoId)
            {
                return ValueDependencyTable.Count(record => record.PublishingContainerId == pubContainerId &&
                                                            record.PublishingInfoId == pubInfoId &&
                                                            record.SubscribingContainerId == subContainerId &&
                                                            record.SubscribingInfoId == subInfoId);
            }

            /// <summary>
            /// Gets the number of dependencies between the specified fields
            /// </summary>
            /// <param name="pubField"></param>
            /// <param name="subField"></param>
            /// <returns></returns>
            internal int GetValueDependencyCount(Element pubField, Element subField)
            {
                // This matches on info IDs only, so dependencies from every instance of the two
                // fields are counted.
                return ValueDependencyTable.Count(record => (record.PublishingInfoId == pubField.Info.InfoId) &&
                                                            (record.SubscribingInfoId == subField.Info.InfoId));
            }

            internal int GetValueDependencyCount(Info pubInfo, Info subInfo)
            {
                return ValueDependencyTable.Count(record => (record.PublishingInfoId == pubInfo.InfoId) && (record.SubscribingInfoId == subInfo.InfoId));
            }

            internal IEnumerable<DependencyRecord> ValueDependencyTable
            {
                get { return _state.GetValueDependencies(); }
            }

            internal void DumpValueDependenciesToDebug()
            {
            }

            internal string ValueDependenciesDebugTable
            {
                get
                {
                    var list = new FormattedTextTable("Value Dependencies");
                    foreach (var record in _state.GetValueDependencies())
                    {
                        list.AddRow();
                        list.AddCell("Element", record.SubscribingElementId);
                        list.AddCell("Depends On", record.PublishingElementId);
                    }
                    return list.ToString();
                }
            }

            internal void DumpValueDependenciesToDebug(Element element)
            {
                // The query runs lazily, so the dependency table is read when the loop below
                // enumerates it.
                var publishing = from depRec in element.Context.SessionState.GetValueDependencies()
                                 where depRec.PublishingElementId == element.ElementId
                                 select depRec.SubscribingElementId;

                var subscribers = from depRec in element.Context.SessionState.GetValueDependencies()
                                  where depRec.SubscribingElementId == element.ElementId
                                  select depRec.PublishingElementId;

                var list = new FormattedTextTable("Dependencies for " + element.ElementId);

                foreach (var subscriber in subscribers)
                {
                    list.AddRow();
                    list.AddCell("Element", element.ElementId);
                    list.AddCell("Depends On", subscriber);
                }

                foreach (var publisher in publishing)
                {
                    list.AddRow();
                    list.AddCell("Element", publisher);
                    list.AddCell("Depends On", element.ElementId);
                }
            }

            /// <summary>
            /// Gets the current state containers
            /// </summary>
            /// <returns></returns>
            internal IEnumerable<StateContainer> GetStateContainers() { return _state.GetContainers(); }

            internal int GetExecutionCount(Element element)
            {
                var stateElement = element.StateElement;
                return GetExecutionCount(stateElement);
            }

            /// <summary>
            /// Executes the rule cycle with trace logging turned on and then writes the debug representation of the trace to the console
            /// </summary>
            /// <returns></returns>
            internal RuleExecutionLog ApplyRulesWithDebugTraceDump()
            {
                _ruleSession.Settings.LogOptions = EngineLogOptions.RuleTrace;
                var log = _ruleSession.ApplyRules();
                var trace = log.GetExecutionTrace();
                var ruleApp = _ruleSession.GetRuleApplicationDef();
                Console.WriteLine(TraceDebugUtils.GetTraceFrameDebugDumpTable(trace.GetRootFrame(), ruleApp));

                return log;
            }

            /// <summary>
            /// Gets the debug dump string of the last execution trace
            /// </summary>
            /// <returns></returns>
            internal String GetLastDebugTraceDump()
            {
                var trace = _ruleSession.LastRuleExecutionLog.GetExecutionTrace();
                var ruleApp = _ruleSession.GetRuleApplicationDef();
                return TraceDebugUtils.GetTraceFrameDebugDumpTable(trace.GetRootFrame(), ruleApp);
            }

            internal int CurrentLoadSequence
            {
                get { return _state.CurrentLoadSequence; }
            }

            internal IRuleApplicationInfo RuleApplicationInfo
            {
                get { return _ruleAppInfo; }
            }

            /// <summary>
            /// Debug log an element's dependency table
            /// </summary>
            /// <param name="element"></param>
            /// <returns>Returns a string containing the formatted table</returns>
            public String GetDependencyTable(Element element)
            {
                var table = new FormattedTextTable("Dependency Table");
                table.AddRow();
                var elementId = element.ElementId;
                table.AddCell("Element", elementId);
                table.AddCell("# Exe", GetExecutionCount(element));

                var publishing = (from depRec in _state.GetValueDependencies()
                                  where depRec.PublishingElementId == elementId
                                  select depRec.SubscribingElementId).ToList();

                var subscribing = (from depRec in _state.GetValueDependencies()
                                   where depRec.SubscribingElementId == elementId
                                   select depRec.PublishingElementId).ToList();

                // Dependents and dependencies share rows. For example, 3 dependents and 1
                // dependency give 3 rows, with the dependency only in the first.
                var count = Math.Max(publishing.Count, subscribing.Count);
                for (int i = 0; i < count; i++)
                {
                    // The first row already exists, because the element's own row was added before
                    // the loop.
                    if (i > 0) { table.AddRow(); }
                    if (i < subscribing.Count) { table.AddCell("Depends On", subscribing[i]); }
                    if (i < publishing.Count) { table.AddCell("Dependents", publishing[i]); }
                }
                return table.ToString();
            }

            /// <summary>
            /// Debug log all dependency tables
            /// </summary>
            public String DependencyTable
            {
                get
                {
                    var table = new FormattedTextTable("Dependency Table");
                    var elements = from container in GetStateContainers().ToList()
                                   from element in container.Debug_GetElementReferences()
                                   select element;
                    foreach (var element in elements)
                    {
                        table.AddRow();
                        var elementId = element.GetElementId();
                        table.AddCell("Element", elementId);
                        table.AddCell("# Exe", GetExecutionCount(element));

                        var publishing = (from depRec in _state.GetValueDependencies()
                                          where depRec.PublishingElementId == elementId
                                          select depRec.SubscribingElementId).ToList();

                        var subscribing = (from depRec in _state.GetValueDependencies()
                                           where depRec.SubscribingElementId == elementId
                                           select depRec.PublishingElementId).ToList();

                        var count = Math.Max(publishing.Count, subscribing.Count);
                        for (int i = 0; i < count; i++)
                        {
                            if (i > 0) { table.AddRow(); }
                            if (i < subscribing.Count) { table.AddCell("Depends On", subscribing[i]); }
                            if (i < publishing.Count) { table.AddCell("Dependents", publishing[i]); }
                        }
                    }
                    return table.ToString();
                }
            }

            private int GetExecutionCount(IStateElement element)
            {
                var executable = element as IExecutableElement;
                // Elements that are not executable report zero executions.
                return executable == null ? 0 : executable.GetExecutionCount();
            }

            private static class TraceDebugUtils
            {
                internal static string GetTraceFrameDebugDumpTable(ITraceFrame frame, RuleApplicationDef ruleAppDef)
                {
                    var list = new FormattedTextTable();
                    AppendFrameToDebugDump(list, ruleAppDef, frame, 0);
                    return list.ToString();
                }

                private static void AppendFramesToDebugDump(FormattedTextTable list, RuleApplicationDef ruleAppDef, IEnumerable<ITraceFrame> frames, int indent)
                {
                    foreach (var childFrame in frames)
                    {
                        AppendFrameToDebugDump(list, ruleAppDef, childFrame, indent);
                    }
                }

                private static void AppendFrameToDebugDump(FormattedTextTable list, RuleApplicationDef ruleAppDef, ITraceFrame frame, int indent)
                {
                    if (frame == null) return;

                    AppendDebugTextLine(list, frame, ruleAppDef, indent);
                    AppendFramesToDebugDump(list, ruleAppDef, frame.ChildFrames, indent + 1);
                }

                private static void AppendDebugTextLine(FormattedTextTable list, ITraceFrame frame, RuleApplicationDef ruleAppDef, int indent)
                {
                    if (frame == null)
                        return;

                    list.AddRow();

                    var activity = frame.ActivityType.ToString();
                    // Passthrough frames are wrapped in dashes so they stand out in the dump.
                    if (activity == "Passthrough")
                        activity = "--" + activity + "--";

                    activity += String.Format(" ({0})", frame.FrameType);

                    // Each nesting level indents the activity by two spaces. For example, level 3
                    // indents by 6 spaces.
                    list.AddCell("ActivityType", new String(' ', indent * 2) + activity);

                    list.AddCell("ContainerId", frame.StateContainerKey);
                    list.AddCell("InfoId", frame.StateValueKey);
                    list.AddCell("Value", frame.Value);
                    list.AddCell("Result", frame.Result);
                    list.AddCell("MemberIndex", "");
                    list.AddCell("ArgumentIndex", "");
                    list.AddCell("Name", frame.Name);
                    foreach (ITraceAspect itraceAspect in frame.Aspects)
                    {
                        list.AddCell(itraceAspect.Name, itraceAspect.Value);
                    }
                }
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// [ThreadStatic] gives each thread its own flag. The guard against creating a session
        /// during execution therefore applies per thread.
        /// </summary>
        [ThreadStatic]
        private static bool _isExecutingRules;

        private readonly Lazy<RuleApplicationCacheEntry> _ruleApp;
        private readonly Lazy<IRuleApplicationInfo> _metadata;
        private readonly Lazy<DataManager> _dataManager;
        private readonly IValueStack _idleValueStack;
        private readonly Lazy<OverrideManager> _overrideManager;
        private readonly StateContainerXmlSerializer _xmlSerializer;
        private readonly RuleSessionDataProvider _dataProvider;
        private readonly Guid _sessionId;
        private readonly SessionState _state;
        private readonly RuleSessionEventManager _events;
        private readonly IElementContext _elementContext;
        private readonly IHighResolutionTimer _timer;

        /// <summary>
        /// The settings and idle scope fields are not readonly because assigning Settings and
        /// changing settings replace them.
        /// </summary>
        private Lazy<RuleSessionSettings> _settings;
        private Lazy<DependencyScope> _idleScope;
        /// <summary>
        /// This field is read and written through Interlocked in the compile-flag members above.
        /// </summary>
        private Int32 _performedInfoBuild;
        private bool _disposed;


        #endregion
    }

    
}
