/*
 * Copies a task's JavaScript resource post into the outgoing task as a list of JsResource entries.
 * AdaptIn acts only when the post exists and has the Javascript type. ConvertToJsResource saves
 * image bytes to a temporary file when there is no file name. It then encodes the name, text and
 * metadata, and maps the file name to a forward-slash path under resources/. AdaptOut does
 * nothing.
 */
using System.Linq;
using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Task = Zenritro.ZENLELIX.Business.ModelCP2.Task;
using Resource = Zenritro.ZENLELIX.Business.ModelCP2.Resource;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters {
    class ResourceAdapter : ITaskAdapter {
        public void AdaptIn(Task inTask, TaskWrapper outTask) {
            if (inTask.ResourcePost != null && inTask.ResourcePost.Type == ResourceType.Javascript) {
                AdaptResource(inTask.ResourcePost, outTask);
            }
        }

        private void AdaptResource(Resource resource, TaskWrapper wrapper) {
            // The list is replaced before the null check, so a Javascript post with no children
            // still leaves an empty list.
            wrapper.Task.jsresources = new System.Collections.Generic.List<JsResource>();

            if (resource.JsResources == null) {
                return;
            }
            foreach (Resource res in resource.JsResources) {
                var jsResource = ConvertToJsResource(res);
                wrapper.Task.jsresources.Add(jsResource);
            }
        }

        public static JsResource ConvertToJsResource(Resource res) {
            // Only resources that have bytes and no file name are written out.
            if (res.FileName == null && res.ImageBytes != null && res.ImageBytes.Count<byte>() > 0) {
                // file gets created if image data is in bytes
                ResourcePersister.SaveToTempFile(res);
            }

            JsResource jsres = new JsResource {
                id = res.Id,
                type = (int)res.Type,
                name = TaskTextEncoder.EncodeText(res.Name),
                text = TaskTextEncoder.EncodeText(res.Text),
                metadata = TaskTextEncoder.EncodeText(res.Metadata),
                path = ScormFileName(res.FileName)
            };
            return jsres;
        }

        public static string ScormFileName(string fileName) {
            // scorm requires forward slashes
            if (fileName == null) {
                return null;
            } else {
                // For example, "img\a.png" becomes "resources/img/a.png".
                return "resources/" + fileName.Replace('\\', '/');
            }
        }

        public void AdaptOut(Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Task inTask, Task outTask) {
        }
    }
}
