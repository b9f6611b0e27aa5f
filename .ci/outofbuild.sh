#!/usr/bin/env bash
# Rewrites the staged list of src/OutOfBuild.props: starts from every src/ file, then removes each
# file that reports an error, pass by pass, until the rest builds. The props' first ItemGroup (second
# copies of a class whose other copy is built) is kept as it is and holds in the whole-tree build too.
# Then does the same for the tests whose code is not in the build yet (tests/Civilization.Tests/OutOfBuild.props).
set -u
cd "$(git rev-parse --show-toplevel)"
stage() { # project props dir-prefix
  local proj=$1 props=$2 pre=$3 keep out; out=$(mktemp); : > "$out"
  keep=$( [ -f "$props" ] && awk '/<ItemGroup>/{n++} n==1' "$props" | grep -q 'second copies' && awk '/<ItemGroup>/{n++} n==1 {print} /<\/ItemGroup>/{if(n==1) exit}' "$props")
  write() { { echo '<Project>'; [ -n "$keep" ] && echo "$keep"; echo "  <ItemGroup Condition=\"'\$(WholeTree)' != 'true'\">"; sort -u "$out" | sed 's#.*#    <Compile Remove="&" />#'; echo '  </ItemGroup>'; echo '</Project>'; } > "$props"; }
  write
  for i in $(seq 1 40); do
    errs=$(dotnet build "$proj" -v q -nologo -clp:NoSummary 2>&1 | grep -E ': error [A-Z]+[0-9]+')
    [ -z "$errs" ] && { echo "$proj builds, $(wc -l < "$out") files out"; return 0; }
    files=$(echo "$errs" | grep -oP "^\S*?/$pre/\K[^(]+\.cs(?=\()" | sort -u)
    [ -z "$files" ] && { echo "$errs" | head; return 1; }
    echo "pass $i: $(echo "$files" | wc -l) more out"
    echo "$files" >> "$out"; write
  done
}
stage src/Civilization.csproj src/OutOfBuild.props src &&
stage tests/Civilization.Tests/Civilization.Tests.csproj tests/Civilization.Tests/OutOfBuild.props tests/Civilization.Tests
