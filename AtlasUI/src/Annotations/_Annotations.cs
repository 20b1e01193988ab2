/*
 * Enumerations for assertion conditions and for collection access, implicit use and use target,
 * the last three as bit flags with composite members.
 */
using System;

namespace ZALNERO.Atlas.UI.Annotations
{
  public enum AssertionConditionType
  {
    IS_TRUE = 0,
    IS_FALSE,
    IS_NULL,
    IS_NOT_NULL
  }

  [Flags]
  public enum CollectionAccessType
  {
    None = 0,
    Read = 1,
    ModifyExistingContent = 2,
    /// <summary>
    /// Value 6: the modify bit plus bit 4.
    /// </summary>
    UpdatedContent = ModifyExistingContent | 4
  }

  [Flags]
  public enum ImplicitUseKindFlags
  {
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8
  }

  [Flags]
  public enum ImplicitUseTargetFlags
  {
    Default = Itself,
    Itself = 1,
    Members = 2,
    WithMembers = Itself | Members
  }
}
