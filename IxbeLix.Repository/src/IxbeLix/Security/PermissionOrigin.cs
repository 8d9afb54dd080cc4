using IxbeLix.Repository;

namespace IxbeLix.Security
{
    /// <summary>
    /// This class is used to encapsulate the origin of a security permission.
    /// </summary>
    public class PermissionOrigin
    {
        RuleRepositoryDefBase _def;
        RuleUserRole _role;
        bool _isOverride;

        /// <summary>
        /// This constructor initializes this class as having been defined in the Rule Application schema.
        /// </summary>
        public PermissionOrigin()
        {
            // Schema origin: no def and no role, with IsOverride true. FromSchema derives from
            // both references being null.
            _isOverride = true;
        }

        /// <summary>
        /// This constructor initalizes this class as having been defined in a specific rule definition.
        /// </summary>
        /// <param name="def">Rule definition this permission originated in.</param>
        /// <param name="isOverride">True if the rule definition overrides the parent, false otherwise.</param>
        public PermissionOrigin(RuleRepositoryDefBase def, bool isOverride)
        {
            this._def = def;
            this._isOverride = isOverride;
        }

        /// <summary>
        /// This constructor initializes this class as having been defined in a RuleUserRole.
        /// </summary>
        /// <param name="role">A RuleUserRole that contiains this permission.</param>
        public PermissionOrigin(RuleUserRole role)
        {
            this._role = role;
            // A permission that comes from a role never overrides a definition.
            this._isOverride = false;
        }

        /// <summary>
        /// This returns true if this permission is defined in a specific rule definition.
        /// </summary>
        public bool FromDef
        {
            get { return _def != null; }
        }

        /// <summary>
        /// This returns true if this permission is defined in a specific RuleUserRole.
        /// </summary>
        public bool FromRole
        {
            get { return _role != null; }
        }

        /// <summary>
        /// This returns true if this permission is defined in the Rule Application schema.
        /// </summary>
        public bool FromSchema
        {
            // Only a null def and a null role together mean the schema. A def-constructed origin
            // with a null def also reports FromSchema.
            get { return !FromDef && !FromRole; }
        }

        /// <summary>
        /// This returns true if this permission in a rule definition and it overrides the parent's.
        /// </summary>
        public bool IsOverride
        {
            get { return _isOverride; }
        }

        /// <summary>
        /// This returns the rule definition that defines this permission, or null if the permission is
        /// not defined in a rule definition.
        /// </summary>
        public RuleRepositoryDefBase Def
        {
            get { return _def; }
        }
        
        /// <summary>
        /// This returns the RuleUserRole that defines this permission, or null if the permission is
        /// not defined in a RuleUserRole.
        /// </summary>
        public RuleUserRole Role
        {
            get { return _role; }
        }
    }
}
