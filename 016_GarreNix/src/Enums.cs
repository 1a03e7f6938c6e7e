namespace GarreNix
{
    /// <summary>
    /// Outcome of one change set creation run.
    /// </summary>
    public enum ResultTypeChangeSetCreator
    {
        /// <summary>
        /// Ошибка инициализации
        /// </summary>
        ErrorInitialize,

        /// <summary>
        /// Ошибка выполнения
        /// </summary>
        ErrorExecution,

        /// <summary>
        /// Выполнено успешно
        /// </summary>
        SuccessfullyCompleted
    }

    /// <summary>
    /// Outcome of applying change sets to a document.
    /// </summary>
    public enum ResultTypeOfXmlPatcher
    {
        /// <summary>
        /// Выполнено успешно
        /// </summary>
        SuccessfullyCompleted,

        /// <summary>
        /// Ошибка. Пытаемся добавить в уже существующий атрибут, но значение атрибутов не равны.
        /// </summary>
        ErrorHasConflicts,

        /// <summary>
        /// Ошибка инициализации
        /// </summary>
        ErrorInitialize,

        /// <summary>
        /// Ошибка. Не можем найти ноду, которую нужно перезаписать, добавить в нее, переназначить ей атрибут и т.п.
        /// </summary>
        ErrorDoNotFindNode,

        /// <summary>
        /// Ошибка. Нет значения внутри атрибута.
        /// </summary>
        ErrorHasNotAttributeValue,

        /// <summary>
        /// Ошибка. Нету атрибута, который требуется удалить или переназначить.
        /// </summary>
        ErrorHasNotAttribute,

        /// <summary>
        /// Ошибка. Нельзя применить исправление.
        /// </summary>
        ErrorCanNotApplyPatch
    }

    /// <summary>
    /// XmlChangeSetCreatorByComparison emits Add, Delete, AddAttribute, DeleteAttribute,
    /// DeleteText, EditText and ReplaceChildNode.
    /// </summary>
    public enum OperationType
    {
        Add,
        Edit,
        Delete,
        AddAttribute,
        DeleteAttribute,
        EditAttribute,
        AddText,
        DeleteText,
        EditText,
        ReplaceChildNode
    }
}
