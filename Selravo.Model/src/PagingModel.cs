/*
 * Extends the paging totals with the request side of a page: which page, its size, an ordering
 * field name and a row range, all stored exactly as assigned.
 */
namespace Selravo.Model
{
    public class PagingModel : PagingBaseModel
    {
        private int currentPage;

        /// <summary>
        /// Página actual
        /// </summary>
        public int CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }


        private int pageSize;

        /// <summary>
        /// Tamaño de página
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }


        /// <summary>
        /// Stays null until assigned, unlike the integer fields, which default to zero.
        /// </summary>
        private string orderByFieldName;

        /// <summary>
        /// Nombre del campo por el que se puede ordenar
        /// </summary>
        public string OrderByFieldName
        {
            get { return orderByFieldName; }
            set { orderByFieldName = value; }
        }

        /// <summary>
        /// Start and end row numbers are independent of CurrentPage and PageSize here; no code
        /// derives one from the others or keeps them in step.
        /// </summary>
        private int startRowNumber;

        /// <summary>
        /// Número de la fila inicial
        /// </summary>
        public int StartRowNumber
        {
            get { return startRowNumber; }
            set { startRowNumber = value; }
        }
        
        private int endRowNumber;

        /// <summary>
        /// Número de la fila final
        /// </summary>
        public int EndRowNumber
        {
            get { return endRowNumber; }
            set { endRowNumber = value; }
        }
        
    }
}
