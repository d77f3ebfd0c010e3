/*
 * Runs parts of the web part in process, with no page or server. One test checks that
 * EnhancedContentQueryWebPartFunctions.Instance hands back one shared object. The other checks
 * that the tool part's initialisation throws when its pane has selected a plain Content Query Web
 * Part.
 */
using System;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Xunit;

namespace DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart.Tests
{
    public class InProcessTests
    {
        /// <summary>
        /// Exposes the protected OnInit so that a test can call it outside any page lifecycle.
        /// </summary>
        private class InitProbe : EnhancedContentQueryToolPart
        {
            public void RunOnInit()
            {
                OnInit(EventArgs.Empty);
            }
        }

        [Fact]
        public void FunctionsInstanceIsShared()
        {
            Assert.Same(EnhancedContentQueryWebPartFunctions.Instance, EnhancedContentQueryWebPartFunctions.Instance);
        }

        [Fact]
        public void ToolPartRefusesAnotherWebPart()
        {
            InitProbe toolPart = new InitProbe();
            toolPart.ParentToolPane = new ToolPane { SelectedWebPart = new ContentByQueryWebPart() };

            ContentByQueryWebPartException error = Assert.Throws<ContentByQueryWebPartException>(() => toolPart.RunOnInit());
            Assert.Equal("Wrong Content Query Web Part", error.Message);
        }
    }
}
