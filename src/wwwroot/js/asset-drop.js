// Dropping one asset row of the story asset list on another posts the pair to
// StoryAssets/DropDependency: the dragged asset is the source, the one under the drop the target.
document.querySelectorAll('[data-asset-id]').forEach(function (row) {
    row.addEventListener('dragstart', function (event) {
        event.dataTransfer.setData('text/plain', row.dataset.assetId);
    });
    row.addEventListener('dragover', function (event) {
        event.preventDefault();
    });
    row.addEventListener('drop', function (event) {
        event.preventDefault();
        var form = document.getElementById('dependency-drop');
        form.elements.SourceAssetID.value = event.dataTransfer.getData('text/plain');
        form.elements.TargetAssetID.value = row.dataset.assetId;
        form.submit();
    });
});
