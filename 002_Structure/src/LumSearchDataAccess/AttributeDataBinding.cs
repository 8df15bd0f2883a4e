/*
 * Keeps a set of article attributes, each paired with a data-access object from a factory, and
 * raises a dirty flag when any bound attribute reports a property change.
 * SetAttributeDataAccessFactory must be called before BindAttribute, because binding calls the
 * factory at once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    public class AttributeDataBinding
    {
        private readonly Dictionary<ArticleAttribute, IAttributeDataAccess> _boundAttributes = new Dictionary<ArticleAttribute, IAttributeDataAccess>();
        public bool IsDirty { get; private set; }

        private IAbstractAttributeDataAccessFactory _attributeDataAccessFactory;
        public void SetAttributeDataAccessFactory(IAbstractAttributeDataAccessFactory attributeDataAccessFactory)
        {
            this._attributeDataAccessFactory = attributeDataAccessFactory;
        }

        public void BindAttribute(ArticleAttribute attribute)
        {
            // Binding the same attribute again replaces its data-access entry but subscribes the
            // handler a second time.
            _boundAttributes[attribute] = _attributeDataAccessFactory.CreateDataAccess(attribute);
            attribute.PropertyChanged += Attribute_PropertyChanged;
        }

        private void Attribute_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Which property changed, and on which attribute, is not recorded; within this class
            // the flag only goes from false to true.
            IsDirty = true;
        }

        public void Save()
        {
            foreach (var boundAttribute in _boundAttributes)
            {
                
            }
        }
    }
}
