/*
 * Declares enums that code-analysis annotation attributes use for assertion conditions,
 * implicit-use kinds and targets, and collection access. The flags enums combine bitwise; for
 * example, UpdatedContent is ModifyExistingContent (2) plus 4, which gives 6.
 */
using System;

namespace ZALNERO.Atlas.GDT.Annotations
{
    /// <summary>
    /// Conditions that an assertion method checks.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        /// Marked parameter should be evaluated to true.
        /// </summary>
        IS_TRUE = 0,

        /// <summary>
        /// Marked parameter should be evaluated to false.
        /// </summary>
        IS_FALSE = 1,

        /// <summary>
        /// Marked parameter should be evaluated to null value.
        /// </summary>
        IS_NULL = 2,

        /// <summary>
        /// Marked parameter should be evaluated to not null value.
        /// </summary>
        IS_NOT_NULL = 3,
    }

    /// <summary>
    /// Specifies the details of an implicitly used symbol.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is Access (1) | Assign (2) | InstantiatedWithFixedConstructorSignature (4),
        /// which gives 7, and leaves out InstantiatedNoFixedConstructorSignature (8). An enum
        /// member may refer to members declared below it, so this ordering compiles.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        /// Only entity marked with attribute considered used.
        /// </summary>
        Access = 1,

        /// <summary>
        /// Indicates implicit assignment to a member.
        /// </summary>
        Assign = 2,

        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Indicates implicit instantiation of a type.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    /// <summary>
    /// Specify what is considered to be used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default equals Itself, which is 1; WithMembers below adds Members and gives 3.
        /// </summary>
        Default = Itself,
        /// <summary>
        /// Itself is the only member here with an explicit value and no doc comment; the other
        /// members build on its bit.
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Members of entity marked with attribute are considered used.
        /// </summary>
        Members = 2,

        /// <summary>
        /// Inheritors of entity marked with attribute are considered used.
        /// </summary>
        WithInheritors = 4,

        /// <summary>
        /// Entity marked with attribute and all its members considered used.
        /// </summary>
        WithMembers = Itself | Members
    }

    /// <summary>
    /// Represents default type of collection index associated with usage.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// Method does not use or modify content of the collection.
        /// </summary>
        None = 0,

        /// <summary>
        /// Method only reads content of the collection but does not modify it.
        /// </summary>
        Read = 1,

        /// <summary>
        /// Method can change content of the collection but does not add new elements.
        /// </summary>
        ModifyExistingContent = 2,

        /// <summary>
        /// Method can add new elements to the collection.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }
}
