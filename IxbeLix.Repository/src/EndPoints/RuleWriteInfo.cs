/*
 * Holds one rule-write setting: a path, a target, an info type and a recursion flag, each read and
 * written through a plain property.
 */
using System;
using System.ComponentModel;

namespace IxbeLix.Repository.EndPoints
{
    [Serializable, Category("SGenCustomCategoryAttrib")]
    public class RuleWriteInfo
    {
        private string _path;
        private RuleWriteTarget _target;
        private RuleWriteInfoType _infoType;
        private bool _enableRecursion;

        /// <summary>
        /// Builds a new instance from the four property values, so later property sets on either
        /// the clone or the original do not affect the other.
        /// </summary>
        internal RuleWriteInfo Clone() { return new RuleWriteInfo(this.Path, this.Target, this.RuleWriteInfoType, this.RuleWriteEnableRecursion); }

        /// <summary>
        /// Hidden from editors. It leaves every field at its default: a null path, recursion off
        /// and both enums at their zero values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RuleWriteInfo() { }

        /// <summary>
        /// Leaves recursion off by passing false to the four-argument constructor.
        /// </summary>
        public RuleWriteInfo(string path, RuleWriteTarget target, RuleWriteInfoType infoType) : this(path, target, infoType, false) { }

        public RuleWriteInfo(string path, RuleWriteTarget target, RuleWriteInfoType infoType, bool enableRecursion)
        {
            _path = path;
            _target = target;
            _infoType = infoType;
            _enableRecursion = enableRecursion;
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public RuleWriteTarget Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public RuleWriteInfoType RuleWriteInfoType
        {
            get { return _infoType; }
            set { _infoType = value; }
        }

        public bool RuleWriteEnableRecursion
        {
            get { return _enableRecursion; }
            set { _enableRecursion = value; }
        }
    }
}
