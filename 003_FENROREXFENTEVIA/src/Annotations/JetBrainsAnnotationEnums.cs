using System;

namespace FENROREX.FENTEVIA.Annotations
{
    /// <summary>
    /// Indicates the condition parameter of the assertion method. The method itself should be
    /// marked by <see cref="T:FENROREX.FENTEVIA.Annotations.AssertionMethodAttribute"/> attribute. The mandatory argument of
    /// the attribute is the assertion type.
    /// </summary>
    public enum AssertionConditionType {

        /// <summary>Indicates that the marked parameter should be evaluated to true.</summary>
        IS_TRUE = 0,
        /// <summary>Indicates that the marked parameter should be evaluated to false.</summary>
        IS_FALSE = 1,
        /// <summary>Indicates that the marked parameter should be evaluated to null value.</summary>
        IS_NULL = 2,
        /// <summary>Indicates that the marked parameter should be evaluated to not null value.</summary>
        IS_NOT_NULL = 3,
    }

    /// <summary>
    /// UpdatedContent is 2 | 4 = 6, so it always includes ModifyExistingContent; only bit 4 marks
    /// adding elements.
    /// </summary>
    [Flags]
    public enum CollectionAccessType {
        /// <summary>Method does not use or modify content of the collection.</summary>
        None = 0,
        /// <summary>Method only reads content of the collection but does not modify it.</summary>
        Read = 1,
        /// <summary>Method can change content of the collection but does not add new elements.</summary>
        ModifyExistingContent = 2,
        /// <summary><see>Method can add new elements to the collection</see>.</summary>
        UpdatedContent = ModifyExistingContent | 4,
    }
    
    [Flags]
    public enum ImplicitUseKindFlags {
        /// <summary>
        /// Default is 4 | 2 | 1 = 7; C# allows it to refer to members declared below.
        /// </summary>
        Default = InstantiatedWithFixedConstructorSignature | Assign | Access,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>
        /// Not part of Default, so it has to be set explicitly.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }
    
    /// <summary>
    /// Specify what is considered to be used implicitly when marked
    /// with <see cref="T:JetBrains.Annotations.MeansImplicitUseAttribute"/> or <see cref="T:JetBrains.Annotations.UsedImplicitlyAttribute"/>.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags {
        /// <summary>
        /// Default equals Itself (1), so the two cannot be told apart at run time.
        /// </summary>
        Default = Itself,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// WithMembers is 2 | 1 = 3 and covers both the target and its members.
        /// </summary>
        WithMembers = Members | Itself,
    }

}
